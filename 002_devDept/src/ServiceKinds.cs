/*
 * Flags for hosting kinds; 6 combines WebServer and XmlWebService, and 0xE adds NTService, which
 * shares 8 with WindowsService.
 */
using System;

[Flags]
internal enum ServiceKinds
{
	NotSet = 0,
	NotService = 1,
	WebServer = 2,
	XmlWebService = 4,
	NTService = 8,
	WindowsService = 8,
	Custom = 0x10,
	WebServerOrXmlService = 6,
	AnyServerOrService = 0xE
}
