/*
 * Holds a fixed record of one activity: its source header, title, author (the empty string when
 * the two-argument constructor is used) and the local time at which the record was constructed,
 * each returned by a getter.
 */
using System;

internal sealed class ActivityRecord : IDocumentInfo
	{
    private DateTime timestamp;
    private ActivitySource header;
    private string title;
    private string author;

    public ActivityRecord( ActivitySource header, string title ) : this( header, title, string.Empty ) {
        }

    public ActivityRecord( ActivitySource header, string title, string author ) {
        timestamp = DateTime.Now;
        this.header = header;
        this.title = title;
        this.author = author;
        }

    public DateTime GetTimestamp() {
        return timestamp;
        }

    public ActivitySource GetHeader() {
        return header;
        }

    public string GetTitle() {
        return title;
        }

    public string GetAuthor() {
        return author;
        }
    }
