/// <summary>
/// NotSet is 0; every other value is a single bit, from 1 up to 256.
/// </summary>
internal enum MessageSound
{
    NotSet = 0,
    NoSound = 1,
    SystemAsterisk = 2,
    SystemExclamation = 4,
    SystemExit = 8,
    SystemHand = 16,
    SystemNotification = 32,
    SystemQuestion = 64,
    SystemStart = 128,
    SystemDefault = 256,
}
