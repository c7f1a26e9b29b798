/*
 * Moves one calendar appointment between an Outlook AppointmentItem and a web-service record held
 * in a Hashtable. The constructors fill the fields from an Outlook entry id, a live item or a
 * record. triggerOperation picks create, update or delete from Mode; each then either writes the
 * fields into Outlook (LocalOpearation) or builds the outgoing Hashtable in setWsValues. The
 * record passed to load(Hashtable) is kept in serverRecordValues, and localCreate reads it, so a
 * local create needs that load first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using Microsoft.Office.Interop.Outlook;


namespace GarleNix.Models
{
    class OutlookCalendarModel : OutlookBaseModel
    {
        string _subject;
        string _location;
        string _description;
        DateTime _startTime;
        DateTime _endTime;

        double _durationHours;
        double _durationMinutes;

        /// <summary>
        /// Filled from MeetingStatus only by load(AppointmentItem); setWsValues reads it through
        /// Meeting to choose the activity type.
        /// </summary>
        OlMeetingStatus _meetingstatus;
        Recipients _recipients;
        /// <summary>
        /// Raw RequiredAttendees text of the loaded item; setWsValues does a substring search in it
        /// to keep only required recipients.
        /// </summary>
        string _requiredAttendees;
        /// <summary>
        /// Each element is cast to a Hashtable and read by its "name" and "email" keys in
        /// localCreate and localUpdate.
        /// </summary>
        ArrayList _attendees;

        OlImportance _priority;
        OlSensitivity _visibility;
        /// <summary>
        /// Set by both load overloads; setWsValues derives the outgoing event status from it.
        /// </summary>
        OlMeetingStatus _status;
        int _reminder;
        bool _reminderSet;
        /// <summary>
        /// The record given to load(Hashtable); localCreate reads its "eventstatus" without a null
        /// check, while localUpdate checks it first.
        /// </summary>
        Hashtable serverRecordValues;
        Utils olAddinUtils;

        /// <summary>
        /// fillProperties runs before load, and the entry id is stored before load, because load()
        /// looks the item up by OutlookEntryId.
        /// </summary>
        public OutlookCalendarModel(string entryId)
        {
            olAddinUtils = new Utils();
            fillProperties();
            setOutlookId(entryId);
            load();
        }

        public OutlookCalendarModel(AppointmentItem appointmentItem)
        {
            olAddinUtils = new Utils();
            fillProperties();
            setOutlookId(appointmentItem.EntryID);
            load(appointmentItem);
        }

        public OutlookCalendarModel()
        {
            olAddinUtils = new Utils();
            fillProperties();
        }

        /// <summary>
        /// load(Hashtable) reads Mode, so whatever Mode holds during construction decides whether
        /// "_id" or "id" is stored.
        /// </summary>
        public OutlookCalendarModel(Hashtable WsValues)
        {
            olAddinUtils = new Utils();
            fillProperties();
            load(WsValues);
        }

        public OlMeetingStatus Meeting
        {
            get { return _meetingstatus; }
            set { _meetingstatus = value; }
        }

        public Recipients Recipients
        {
            get { return _recipients; }
            set { _recipients = value; }
        }

        public ArrayList Attendees
        {
            get { return _attendees; }
            set { _attendees = value; }
        }

        public string Subject
        {
            get { return _subject; }
            set { _subject = value; }
        }

        public string Location
        {
            get { return _location; }
            set { _location = value; }
        }

        public string Description
        {
            get { return _description; }
            set { _description = value; }
        }

        public DateTime StartTime
        {
            get { return _startTime; }
            set { _startTime = value; }
        }

        public DateTime EndTime
        {
            get { return _endTime; }
            set { _endTime = value; }
        }

        public OlImportance Priority
        {
            get { return _priority; }
            set { _priority = value; }
        }

        public OlMeetingStatus Status
        {
            get { return _status; }
            set { _status = value; }
        }

        public OlSensitivity Visibility
        {
            get { return _visibility; }
            set { _visibility = value; }
        }

        public int Reminder
        {
            get { return _reminder; }
            set { _reminder = value; }
        }

        public double DurationHours
        {
            get { return _durationHours; }
            set { _durationHours = value; }
        }

        public double DurationMinutes
        {
            get { return _durationMinutes; }
            set { _durationMinutes = value; }
        }

        public bool ReminderSet
        {
            get { return _reminderSet; }
            set { _reminderSet = value; }
        }

        public override void load()
        {
            // The cast fails if the entry id names an item that is not an appointment.
            AppointmentItem appointmentItem = (AppointmentItem)Utils.getOutlookApplicationObj().GetNamespace("MAPI").GetItemFromID(OutlookEntryId, null);
            load(appointmentItem);
        }

        public void load(AppointmentItem appointmentItem)
        {
            Subject = appointmentItem.Subject;
            Location = appointmentItem.Location;
            Description = appointmentItem.Body;
            StartTime = appointmentItem.Start;
            EndTime = appointmentItem.End;
            Priority = appointmentItem.Importance;
            Visibility = appointmentItem.Sensitivity;
            Status = appointmentItem.MeetingStatus;
            Reminder = appointmentItem.ReminderMinutesBeforeStart;
            ReminderSet = appointmentItem.ReminderSet;

            // Both values hold the whole span, not an hours-plus-remainder split: 09:00 to 10:30
            // gives DurationHours 1.5 and DurationMinutes 90.
            TimeSpan duration = EndTime.Subtract(StartTime);
            DurationHours = duration.TotalHours;
            DurationMinutes = duration.TotalMinutes;

            Meeting = appointmentItem.MeetingStatus;
            // Keeps a reference to the item's Recipients collection; setWsValues walks it later to
            // build the attendee list.
            Recipients = appointmentItem.Recipients;
            _requiredAttendees = appointmentItem.RequiredAttendees;

            LastModifiedTime = appointmentItem.LastModificationTime;
        }

        public void load(Hashtable wsValues)
        {
            Subject = (string)wsValues["subject"];
            Location = (string)wsValues["location"];
            Description = (string)wsValues["description"];

            // Strings with no offset parse as unspecified kind, and setWsValues later treats them
            // as local time when it converts to UTC.
            StartTime = Convert.ToDateTime((string)wsValues["start_time"]);
            EndTime = Convert.ToDateTime((string)wsValues["end_time"]);

            string taskpriority = (string)wsValues["taskpriority"];
            // Case-insensitive: "high" gives High, "medium" gives Normal, and any other text,
            // including "low", gives Low. A missing key throws on ToLower.
            if (taskpriority.ToLower() == "high")
                Priority = OlImportance.olImportanceHigh;
            else if (taskpriority.ToLower() == "medium")
                Priority = OlImportance.olImportanceNormal;
            else
                Priority = OlImportance.olImportanceLow;

            // Only "private" in any case maps to olPrivate; every other value becomes olNormal.
            if (((string)wsValues["visibility"]).ToLower() == "private")
                Visibility = OlSensitivity.olPrivate;
            else
                Visibility = OlSensitivity.olNormal;

            string eventStatus = (string)wsValues["eventstatus"];
            string activitytype = (string)wsValues["activitytype"];

            // A non-null attendees entry makes the item a meeting whatever activitytype says;
            // without one, activitytype "meeting" decides.
            if (wsValues["attendees"] != null && wsValues["attendees"] != (object)"")
            {
                Status = OlMeetingStatus.olMeeting;
                Attendees = (ArrayList)wsValues["attendees"];
            }
            else if (activitytype.ToLower() == "meeting")
                Status = OlMeetingStatus.olMeeting;
            else
                Status = OlMeetingStatus.olNonMeeting;

            // An empty string gives 0; non-numeric text throws FormatException from
            // Convert.ToInt32.
            if (((string)wsValues["reminder_time"]).Length > 0)
                Reminder = Convert.ToInt32((string)wsValues["reminder_time"]);
            else
                Reminder = 0;

            // ToString throws if either key is absent, so these strings are never null after this
            // point.
            string durationHours = wsValues["duration_hours"].ToString();
            string durationMinutes = wsValues["duration_minutes"].ToString();
            if (durationHours != null && durationHours.Length > 0)
            {
                if (durationHours == "00:00")
                    durationHours = "0";

                // A parse failure is swallowed, and DurationHours keeps its earlier value (0 on a
                // new object).
                try
                {
                    DurationHours = Convert.ToDouble(durationHours);
                }
                catch (System.Exception){}

            }
            else
                DurationHours = 0;

            if (durationMinutes != null && durationMinutes.Length > 0)
            {
                try
                {
                    DurationMinutes = Convert.ToDouble(durationMinutes);
                }
                catch (System.Exception){}

            }
            else
                DurationMinutes = 0;

            // Sets the backing field directly rather than through LastModifiedTime.
            _lastModifiedTime = Convert.ToDateTime((string)wsValues["modifiedtime"]);

            // For a create the record is new on the Outlook side, so its "_id" becomes ServerId;
            // otherwise "id" is taken as the Outlook entry id of the item to change.
            if (Mode == "create")
                ServerId = (string)wsValues["_id"];
            else
                setOutlookId((string)wsValues["id"]);

            serverRecordValues = wsValues;
            
        }

        public override void triggerOperation()
        {
            // Any Mode other than these three strings does nothing.
            if (Mode == "create")
                create();
            else if (Mode == "update")
                update();
            else if (Mode == "delete")
                delete();
        }

        public override void create()
        {
            // LocalOpearation true writes into Outlook; false only builds the outgoing record.
            if (LocalOpearation)
                localCreate();
            else
                remoteCreate();
        }

        public override void update()
        {
            if (LocalOpearation)
                localUpdate();
            else
                remoteUpdate();
        }

        public override void delete()
        {
            if (LocalOpearation)
                localDelete();
            else
                remoteDelete();
        }

        public void localCreate()
        {
            UserModel CurrentUserModel = UserModel.getcurrentUserInfo();
            // New items go into the folder named by the current user's SyncCalendarFolderId.
            MAPIFolder folder = olAddinUtils.getOlFolderInstance(CurrentUserModel.SyncCalendarFolderId);
            AppointmentItem newAppointmentItem = (AppointmentItem)folder.Items.Add(OlItemType.olAppointmentItem);

            newAppointmentItem.Subject = Subject;
            newAppointmentItem.Location = Location;
            newAppointmentItem.Body = Description;

            newAppointmentItem.Start = StartTime;
            newAppointmentItem.End = EndTime;
            newAppointmentItem.StartUTC = StartTime;
            newAppointmentItem.EndUTC = EndTime;
            
            newAppointmentItem.Importance = Priority;
            newAppointmentItem.MeetingStatus = Status;
            newAppointmentItem.Sensitivity = Visibility;
            newAppointmentItem.ReminderMinutesBeforeStart = Reminder;

            // An event whose record says "held" gets no reminder; any other status turns the
            // reminder on.
            if (((string)serverRecordValues["eventstatus"]).ToLower() == "held")
                newAppointmentItem.ReminderSet = false;
            else
                newAppointmentItem.ReminderSet = true;

            // Attendees are added by display name and left for Outlook to resolve.
            if (Attendees != null && Attendees.Count > 0)
            {
                for (int i = 0; i < Attendees.Count; i++)
                {
                    Hashtable recipient = (Hashtable)Attendees[i];
                    newAppointmentItem.Recipients.Add(recipient["name"].ToString()); 
                }

                // ResolveAll is false when any recipient fails to resolve. The loop counts down
                // from Count to 1 because the collection is 1-based and each Delete shifts later
                // indices; going backwards keeps the indices still to be visited valid.
                if (!newAppointmentItem.Recipients.ResolveAll())
                {
                    Recipients recipients = newAppointmentItem.Recipients;
                    for (int k = recipients.Count; k > 0; k--)
                    {
                        if (!recipients[k].Sendable || !recipients[k].Resolved)
                        {
                            LogManager.writeToDebug("Address : " + recipients[k].Address);
                            LogManager.writeToDebug("Address : " + recipients[k].Name);
                            recipients[k].Delete();
                        }
                        
                    }
                    // A second resolve runs over the recipients that remain after the failed ones
                    // are deleted.
                    newAppointmentItem.Recipients.ResolveAll();
                }
            }

            // Save has to come first, because a new item has no EntryID until it is saved.
            newAppointmentItem.Save();
            setOutlookId(newAppointmentItem.EntryID);


            LastModifiedTime = newAppointmentItem.LastModificationTime;
        }

        public void localUpdate()
        {
            try
            {
                AppointmentItem appointmentItem = (AppointmentItem)Utils.getOutlookApplicationObj().GetNamespace("MAPI").GetItemFromID(OutlookEntryId, null);

                appointmentItem.Subject = Subject;
                appointmentItem.Location = Location;
                appointmentItem.Body = Description;
                // Recurring items skip the local Start/End assignment, but the UTC assignment
                // below still runs for them.
                if (appointmentItem.RecurrenceState == OlRecurrenceState.olApptNotRecurring)
                {
                    appointmentItem.Start = StartTime;
                    appointmentItem.End = EndTime;
                }
                appointmentItem.StartUTC = StartTime;
                appointmentItem.EndUTC = EndTime;
                appointmentItem.Importance = Priority;
                appointmentItem.MeetingStatus = Status;
                appointmentItem.Sensitivity = Visibility;
                appointmentItem.ReminderMinutesBeforeStart = Reminder;
                // Unlike localCreate, this step is skipped when there is no stored record, so
                // ReminderSet then stays as it was.
                if (serverRecordValues != null && serverRecordValues.Count > 0)
                {
                    if (((string)serverRecordValues["eventstatus"]).ToLower() == "held")
                        appointmentItem.ReminderSet = false;
                    else
                        appointmentItem.ReminderSet = true;
                }
                
                // Brings the recipients in line with Attendees. For example, existing a@x and b@x
                // with attendees b@x and c@x: a@x is removed, b@x stays, and c is added by name.
                if (Attendees != null && Attendees.Count > 0)
                {
                    
                    Recipients recipients = appointmentItem.Recipients;

                    int count = recipients.Count;
                    if (count > 0)
                    {
                        // Walks backwards from Count to 1 so that Remove(i) does not shift the
                        // indices still to be checked.
                        for (int i = count; i > 0; i--)
                        {
                            string address = recipients[i].Address.ToString();
                            bool isAttendee = false;
                            for (int j = 0; j < Attendees.Count; j++)
                            {
                                Hashtable attendee = (Hashtable)Attendees[j];
                                // An exact, case-sensitive match between the attendee's email and
                                // the recipient's Address.
                                if (attendee["email"].ToString() == address)
                                {
                                    isAttendee = true;
                                    break;
                                }
                            }

                            if (!isAttendee)
                                appointmentItem.Recipients.Remove(i);

                            
                        }
                    }

                    // Only attendees not kept above are added.
                    for (int i = 0; i < Attendees.Count; i++)
                    {
                        Hashtable recipient = (Hashtable)Attendees[i];
                        bool kept = false;
                        // Matching is again by exact Address, so a kept recipient is not added a
                        // second time.
                        foreach (Recipient current in appointmentItem.Recipients)
                            kept = kept || current.Address == recipient["email"].ToString();
                        if (!kept)
                            appointmentItem.Recipients.Add(recipient["name"].ToString());
                    }

                    if (!appointmentItem.Recipients.ResolveAll())
                    {
                        Recipients unresolvedRecipients = appointmentItem.Recipients;
                        for (int k = unresolvedRecipients.Count; k > 0; k--)
                        {
                            if (!unresolvedRecipients[k].Sendable || !unresolvedRecipients[k].Resolved)
                            {
                                LogManager.writeToDebug("Address : " + unresolvedRecipients[k].Address);
                                LogManager.writeToDebug("Address : " + unresolvedRecipients[k].Name);
                                unresolvedRecipients[k].Delete();
                            }

                        }
                        appointmentItem.Recipients.ResolveAll();
                    }
                }
                    

                appointmentItem.Save();
                setOutlookId(appointmentItem.EntryID);

                LastModifiedTime = appointmentItem.LastModificationTime;
            }

            catch (System.Exception exception)
            {
                LogManager.writeToDebug(exception.Message);
                LogManager.writeToDebug(exception.StackTrace);
            }
        }

        public void localDelete()
        {
            try
            {
                // A lookup or delete failure is logged and swallowed.
                AppointmentItem appointmentItem = (AppointmentItem)Utils.getOutlookApplicationObj().GetNamespace("MAPI").GetItemFromID(OutlookEntryId, null);
                appointmentItem.Delete();
            }
            catch (System.Exception exception)
            {
                LogManager.writeToDebug(exception.Message);
                LogManager.writeToDebug(exception.StackTrace);
            }
        }

        /// <summary>
        /// All three remote operations build the same payload; the Mode written into it is what
        /// tells them apart.
        /// </summary>
        public void remoteCreate()
        {
            setWsValues();
        }

        public void remoteUpdate()
        {
            setWsValues();
        }

        public void remoteDelete()
        {
            setWsValues();
        }

        

        public override void setWsValues()
        {
            Hashtable webServiceArray = new Hashtable();

            // For a duplicate the server id goes out as "crmid" next to the Outlook id.
            if (Duplicate)
            {
                webServiceArray.Add("crmid", ServerId);
            }

            webServiceArray.Add("id", OutlookEntryId);
            webServiceArray.Add("module", "Events");
            webServiceArray.Add("mode", Mode);

            // A delete payload carries only id, module, mode and, for duplicates, crmid.
            if (Mode != "delete")
            {
                Hashtable values = new Hashtable();

                values.Add("subject", Subject);
                values.Add("location", Location);
                values.Add("description", Description);
                // Times are sent in UTC: 14:00 local in a UTC+2 zone becomes "yyyy-MM-dd
                // 12:00:00".
                values.Add("start_time", StartTime.ToUniversalTime().ToString("yyyy-MM-dd HH:mm:ss"));

                values.Add("end_time", EndTime.ToUniversalTime().ToString("yyyy-MM-dd HH:mm:ss"));

                string priority;
                if (Priority == OlImportance.olImportanceHigh)
                    priority = "High";
                else if (Priority == OlImportance.olImportanceNormal)
                    priority = "Medium";
                else
                    priority = "Low";

                // event status
                string eventstatus;

                // Cancelled meetings become "Not Held"; otherwise an EndTime earlier than the
                // current local time gives "Held", and anything else "Planned".
                if (Status == OlMeetingStatus.olMeetingCanceled || Status == OlMeetingStatus.olMeetingReceivedAndCanceled)
                    eventstatus = "Not Held";
                else if (DateTime.Compare(DateTime.Now, EndTime) > 0)
                    eventstatus = "Held";
                else
                    eventstatus = "Planned";

                // event visibility
                string visibility;

                // Only olNormal is "Public"; personal, private and confidential all map to
                // "Private".
                if (Visibility == OlSensitivity.olNormal)
                    visibility = "Public";
                else
                    visibility = "Private";

                // The type is "Meeting" if the user's CalendarActivityType is "Meeting" or the
                // item is a meeting; otherwise it is "Call".
                if (UserModel.getcurrentUserInfo().CalendarActivityType.Equals("Meeting") || Meeting.ToString().Equals("olMeeting"))
                    values.Add("activitytype", "Meeting");
                else
                    values.Add("activitytype", "Call");


                // Any recipient at all forces "Meeting", so the earlier entry is removed first,
                // because Hashtable.Add throws on a duplicate key.
                if (Recipients != null && Recipients.Count > 0)
                {
                    values.Remove("activitytype");
                    values.Add("activitytype", "Meeting");
                    Hashtable attendees = new Hashtable();

                    // Indices start at 1, as in the Outlook collection. Only recipients whose
                    // Address appears inside the required-attendees text are kept, keyed by their
                    // index, so the keys can have gaps.
                    for (int i = 1; i <= Recipients.Count; i++)
                    {
                        if (_requiredAttendees != null && _requiredAttendees.IndexOf(Recipients[i].Address) != -1)
                            attendees.Add(i, Recipients[i].Address);
                    }
                    values.Add("attendees", attendees);
                }

                values.Add("duration_hours", DurationHours);
                values.Add("duration_minutes", DurationMinutes);
                values.Add("taskpriority", priority);
                values.Add("eventstatus", eventstatus);
                values.Add("taskstatus", " ");

                // The reminder goes out in seconds: 15 minutes gives 900. With no reminder set,
                // the value is null.
                if (ReminderSet)
                {
                    values.Add("reminder_time", TimeSpan.FromMinutes(Reminder).TotalSeconds);
                }
                else
                    values.Add("reminder_time", null);

                values.Add("visibility", visibility);
                // The same modification time is sent twice, once as local time and once in UTC.
                values.Add("lastmodifiedtime", LastModifiedTime.ToString("yyyy-MM-dd HH:mm:ss"));
                values.Add("utclastmodifiedtime", LastModifiedTime.ToUniversalTime().ToString("yyyy-MM-dd HH:mm:ss"));

                webServiceArray.Add("values", values);
            }
            // The finished payload is left in NorvivoWsValues; nothing is sent from this class.
            NorvivoWsValues = webServiceArray;
        }

        /// <summary>
        /// Lists the property names that also serve as keys in getPropertyFieldMapping.
        /// </summary>
        public void fillProperties()
        {
            _properties = new ArrayList();

            _properties.Add("Subject");
            _properties.Add("Location");
            _properties.Add("Description");
            _properties.Add("StartTime");
            _properties.Add("EndTime");
            _properties.Add("Priority");
            _properties.Add("Visibility");
            _properties.Add("Status");
            _properties.Add("Reminder");
        }

        /// <summary>
        /// Pairs each name from fillProperties with its record key. Status pairs with
        /// "eventstatus", although the outgoing value is the derived Held/Planned text and not the
        /// Outlook enum.
        /// </summary>
        public override Hashtable getPropertyFieldMapping()
        {
            Hashtable propertyFieldMapping = new Hashtable();
            propertyFieldMapping.Add("Subject", "subject");
            propertyFieldMapping.Add("Location", "location");
            propertyFieldMapping.Add("Description", "description");
            propertyFieldMapping.Add("StartTime", "start_time");
            propertyFieldMapping.Add("EndTime", "end_time");
            propertyFieldMapping.Add("Priority", "taskpriority");
            propertyFieldMapping.Add("Visibility", "visibility");
            propertyFieldMapping.Add("Status", "eventstatus");
            propertyFieldMapping.Add("Reminder", "reminder_time");
            return propertyFieldMapping;
        }
    }
}
