/*
 * Read-only description of a document: timestamp, author, title and details.
 */
using System;

internal interface IDocumentInfo
{
	DateTime GetTimestamp();
	aht GetDetails();
	string GetAuthor();
	string GetTitle();
}
