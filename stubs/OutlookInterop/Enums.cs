// A plain stand-in for Outlook (not the real thing): the enumerations the add-in uses.
namespace Microsoft.Office.Interop.Outlook;

public enum OlItemType
{
    olMailItem = 0,
    olAppointmentItem = 1,
    olContactItem = 2,
    olTaskItem = 3
}

public enum OlDefaultFolders
{
    olFolderDeletedItems = 3,
    olFolderSentMail = 5,
    olFolderInbox = 6,
    olFolderCalendar = 9,
    olFolderContacts = 10,
    olFolderTasks = 13
}

public enum OlImportance
{
    olImportanceLow = 0,
    olImportanceNormal = 1,
    olImportanceHigh = 2
}

public enum OlSensitivity
{
    olNormal = 0,
    olPrivate = 2
}

public enum OlMeetingStatus
{
    olNonMeeting = 0,
    olMeeting = 1,
    olMeetingCanceled = 5,
    olMeetingReceivedAndCanceled = 7
}

/// <summary>
/// Outlook also defines olApptMaster, olApptOccurrence and olApptException, but this stub keeps
/// only the non-recurring value.
/// </summary>
public enum OlRecurrenceState
{
    olApptNotRecurring = 0
}

public enum OlUserPropertyType
{
    olText = 1
}

public enum OlTaskStatus
{
    olTaskNotStarted = 0,
    olTaskInProgress = 1,
    olTaskComplete = 2,
    olTaskWaiting = 3,
    olTaskDeferred = 4
}

public enum OlMailRecipientType
{
    olTo = 1,
    olCC = 2
}
