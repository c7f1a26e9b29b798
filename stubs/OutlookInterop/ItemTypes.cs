// A plain stand-in for Outlook (not the real thing): mail, contact, appointment and task items.
using System;
using System.Collections.Generic;

namespace Microsoft.Office.Interop.Outlook
{
    public class MailItem : OutlookItem
    {
        public string SenderEmailAddress
        {
            get { return S("SenderEmailAddress"); }
            set { Set("SenderEmailAddress", value); }
        }

        public string SenderName
        {
            get { return Has("SenderName") ? S("SenderName") : SenderEmailAddress; }
            set { Set("SenderName", value); }
        }

        public string To
        {
            get { return S("To"); }
            set { Set("To", value); }
        }

        public string CC
        {
            get { return S("CC"); }
            set { Set("CC", value); }
        }

        public DateTime ReceivedTime
        {
            get { return D("ReceivedTime", CreationTime); }
            set { Set("ReceivedTime", value); }
        }

        public DateTime SentOn
        {
            get { return D("SentOn", ReceivedTime); }
            set { Set("SentOn", value); }
        }

        public Recipients Recipients
        {
            get { return new Recipients(this); }
        }

        public Attachments Attachments
        {
            get { return new Attachments(this); }
        }
    }

    public class ContactItem : OutlookItem
    {
        public string FirstName
        {
            get { return S("FirstName"); }
            set { Set("FirstName", value); }
        }

        public string LastName
        {
            get { return S("LastName"); }
            set { Set("LastName", value); }
        }

        /// <summary>First and last name; setting it splits it at the last space.</summary>
        public string FullName
        {
            get
            {
                return (FirstName + " " + LastName).Trim();
            }
            set
            {
                string name = (value ?? "").Trim();
                int space = name.LastIndexOf(' ');
                FirstName = space < 0 ? name : name.Substring(0, space).Trim();
                LastName = space < 0 ? "" : name.Substring(space + 1);
            }
        }

        public string Email1Address
        {
            get { return S("Email1Address"); }
            set { Set("Email1Address", value); }
        }

        public string Email2Address
        {
            get { return S("Email2Address"); }
            set { Set("Email2Address", value); }
        }

        public string BusinessTelephoneNumber
        {
            get { return S("BusinessTelephoneNumber"); }
            set { Set("BusinessTelephoneNumber", value); }
        }

        public string MobileTelephoneNumber
        {
            get { return S("MobileTelephoneNumber"); }
            set { Set("MobileTelephoneNumber", value); }
        }

        public string HomeTelephoneNumber
        {
            get { return S("HomeTelephoneNumber"); }
            set { Set("HomeTelephoneNumber", value); }
        }

        public string JobTitle
        {
            get { return S("JobTitle"); }
            set { Set("JobTitle", value); }
        }

        public string Department
        {
            get { return S("Department"); }
            set { Set("Department", value); }
        }

        public string CompanyName
        {
            get { return S("CompanyName"); }
            set { Set("CompanyName", value); }
        }

        public string MailingAddressStreet
        {
            get { return S("MailingAddressStreet"); }
            set { Set("MailingAddressStreet", value); }
        }

        public string MailingAddressCity
        {
            get { return S("MailingAddressCity"); }
            set { Set("MailingAddressCity", value); }
        }

        public string MailingAddressState
        {
            get { return S("MailingAddressState"); }
            set { Set("MailingAddressState", value); }
        }

        public string MailingAddressPostalCode
        {
            get { return S("MailingAddressPostalCode"); }
            set { Set("MailingAddressPostalCode", value); }
        }

        public string MailingAddressCountry
        {
            get { return S("MailingAddressCountry"); }
            set { Set("MailingAddressCountry", value); }
        }

        /// <summary>4501-01-01 means none, as in Outlook.</summary>
        public DateTime Birthday
        {
            get { return D("Birthday", None); }
            set { Set("Birthday", value); }
        }
    }

    public class AppointmentItem : OutlookItem
    {
        public string Location
        {
            get { return S("Location"); }
            set { Set("Location", value); }
        }

        public DateTime Start
        {
            get { return D("Start", DefaultStart()); }
            set { Set("Start", value); }
        }

        public DateTime End
        {
            get { return D("End", Start.AddMinutes(30)); }
            set { Set("End", value); }
        }

        /// <summary>Start in UTC; setting it treats the value as UTC (whatever its Kind) and moves Start.</summary>
        public DateTime StartUTC
        {
            get { return Start.ToUniversalTime(); }
            set { Start = DateTime.SpecifyKind(value, DateTimeKind.Utc).ToLocalTime(); }
        }

        public DateTime EndUTC
        {
            get { return End.ToUniversalTime(); }
            set { End = DateTime.SpecifyKind(value, DateTimeKind.Utc).ToLocalTime(); }
        }

        /// <summary>Whole minutes between Start and End.</summary>
        public int Duration
        {
            get { return (int)(End - Start).TotalMinutes; }
        }

        public bool AllDayEvent
        {
            get { return B("AllDayEvent", false); }
            set { Set("AllDayEvent", value); }
        }

        public OlMeetingStatus MeetingStatus
        {
            get { return E("MeetingStatus", OlMeetingStatus.olNonMeeting); }
            set { Set("MeetingStatus", value); }
        }

        public int ReminderMinutesBeforeStart
        {
            get { return I("ReminderMinutesBeforeStart", 15); }
            set { Set("ReminderMinutesBeforeStart", value); }
        }

        public bool ReminderSet
        {
            get { return B("ReminderSet", true); }
            set { Set("ReminderSet", value); }
        }

        public Recipients Recipients
        {
            get { return new Recipients(this); }
        }

        /// <summary>The addresses of the recipients, "; "-joined.</summary>
        public string RequiredAttendees
        {
            get
            {
                List<string> addresses = new List<string>();
                foreach (Recipient r in RecipientList)
                {
                    if (r.Address.Length > 0)
                    {
                        addresses.Add(r.Address);
                    }
                }
                return string.Join("; ", addresses);
            }
        }

        public OlRecurrenceState RecurrenceState
        {
            get { return OlRecurrenceState.olApptNotRecurring; }
        }

        private DateTime DefaultStart()
        {
            DateTime now = DateTime.Now;
            DateTime start = new DateTime(now.Year, now.Month, now.Day, now.Hour, now.Minute >= 30 ? 30 : 0, 0, DateTimeKind.Local);
            return start.AddMinutes(30);
        }
    }

    public class TaskItem : OutlookItem
    {
        /// <summary>4501-01-01 means none, as in Outlook.</summary>
        public DateTime StartDate
        {
            get { return D("StartDate", None); }
            set { Set("StartDate", value); }
        }

        public DateTime DueDate
        {
            get { return D("DueDate", None); }
            set { Set("DueDate", value); }
        }

        /// <summary>Setting olTaskComplete also makes PercentComplete 100.</summary>
        public OlTaskStatus Status
        {
            get
            {
                return E("Status", OlTaskStatus.olTaskNotStarted);
            }
            set
            {
                Set("Status", value);
                if (value == OlTaskStatus.olTaskComplete)
                {
                    Set("PercentComplete", 100);
                }
            }
        }

        public bool Complete
        {
            get { return Status == OlTaskStatus.olTaskComplete; }
            set
            {
                if (value)
                {
                    Status = OlTaskStatus.olTaskComplete;
                }
                else if (Status == OlTaskStatus.olTaskComplete)
                {
                    Status = OlTaskStatus.olTaskInProgress;
                }
            }
        }

        public int PercentComplete
        {
            get { return I("PercentComplete", 0); }
            set { Set("PercentComplete", value); }
        }

        public bool ReminderSet
        {
            get { return B("ReminderSet", false); }
            set { Set("ReminderSet", value); }
        }

        public DateTime ReminderTime
        {
            get { return D("ReminderTime", None); }
            set { Set("ReminderTime", value); }
        }
    }
}
