// A plain stand-in for Outlook (not the real thing): mail, contact, appointment and task items.
using System;
using System.Linq;

namespace Microsoft.Office.Interop.Outlook;

public class MailItem : OutlookItem
{
    public string SenderEmailAddress { get => S(); set => Set(value); }
    public string To { get => S(); set => Set(value); }
    /// <summary>
    /// This stub lets the value be set, whereas SentOn is read-only in Outlook.
    /// </summary>
    public DateTime SentOn { get => D(CreationTime); set => Set(value); }
    public Recipients Recipients => new Recipients(this);
    public Attachments Attachments => new Attachments(this);
}

public class ContactItem : OutlookItem
{
    public string FirstName { get => S(); set => Set(value); }
    public string LastName { get => S(); set => Set(value); }
    /// <summary>
    /// This stub makes FullName read-only, whereas Outlook also lets it be set.
    /// </summary>
    public string FullName => (FirstName + " " + LastName).Trim();
    public string Email1Address { get => S(); set => Set(value); }
    public string Email2Address { get => S(); set => Set(value); }
    public string BusinessTelephoneNumber { get => S(); set => Set(value); }
    public string MobileTelephoneNumber { get => S(); set => Set(value); }
    public string HomeTelephoneNumber { get => S(); set => Set(value); }
    public string JobTitle { get => S(); set => Set(value); }
    public string Department { get => S(); set => Set(value); }
    public string MailingAddressStreet { get => S(); set => Set(value); }
    public string MailingAddressCity { get => S(); set => Set(value); }
    public string MailingAddressState { get => S(); set => Set(value); }
    public string MailingAddressPostalCode { get => S(); set => Set(value); }
    public string MailingAddressCountry { get => S(); set => Set(value); }

    // 4501-01-01 means none, as in Outlook.
    public DateTime Birthday { get => D(None); set => Set(value); }
}

public class AppointmentItem : OutlookItem
{
    public string Location { get => S(); set => Set(value); }
    public DateTime Start { get => D(DefaultStart()); set => Set(value); }
    public DateTime End { get => D(Start.AddMinutes(30)); set => Set(value); }

    // Setting it moves Start; the value is taken as UTC whatever its Kind (as over COM).
    public DateTime StartUTC { set => Start = DateTime.SpecifyKind(value, DateTimeKind.Utc).ToLocalTime(); }
    /// <summary>
    /// Like StartUTC, this is write-only here, whereas in Outlook both can also be read.
    /// </summary>
    public DateTime EndUTC { set => End = DateTime.SpecifyKind(value, DateTimeKind.Utc).ToLocalTime(); }
    public OlMeetingStatus MeetingStatus { get => E(OlMeetingStatus.olNonMeeting); set => Set(value); }
    public int ReminderMinutesBeforeStart { get => I(15); set => Set(value); }
    public bool ReminderSet { get => B(true); set => Set(value); }
    public Recipients Recipients => new Recipients(this);

    // The recipients' addresses, "; "-joined.
    public string RequiredAttendees => string.Join("; ", RecipientList.Where(r => r.Address.Length > 0).Select(r => r.Address));

    /// <summary>
    /// This stub always returns a fixed value, whereas in Outlook a recurring appointment reports
    /// olApptMaster.
    /// </summary>
    public OlRecurrenceState RecurrenceState => OlRecurrenceState.olApptNotRecurring;

    private static DateTime DefaultStart()
    {
        DateTime now = DateTime.Now;
        return new DateTime(now.Year, now.Month, now.Day, now.Hour, now.Minute >= 30 ? 30 : 0, 0, DateTimeKind.Local).AddMinutes(30);
    }
}

public class TaskItem : OutlookItem
{
    // 4501-01-01 means none, as in Outlook.
    public DateTime StartDate { get => D(None); set => Set(value); }
    public DateTime DueDate { get => D(None); set => Set(value); }
    public OlTaskStatus Status { get => E(OlTaskStatus.olTaskNotStarted); set => Set(value); }
}
