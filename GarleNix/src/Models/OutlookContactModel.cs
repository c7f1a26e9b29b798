using System;
using System.Collections;
using System.Globalization;
using Microsoft.Office.Interop.Outlook;

namespace GarleNix.Models
{
    /// <summary>
    /// One contact that can be filled from an Outlook item or from the CRM's Contacts values, and
    /// written back to either side.
    /// </summary>
    class OutlookContactModel : OutlookBaseModel
    {
        /// <summary>
        /// The model's properties and, at the same index, their CRM field names. Every property
        /// is a string, so the CRM side is read and written through this list.
        /// </summary>
        static readonly string[] propertyNames = { "FirstName", "LastName", "EmailAddress", "SecondaryEmail", "OfficePhone", "MobilePhone", "HomePhone", "Title", "Department",
            "MailingStreet", "MailingCity", "MailingState", "MailingZip", "MailingCountry", "Birthday", "Description" };
        static readonly string[] fieldNames = { "firstname", "lastname", "email", "secondaryemail", "phone", "mobile", "homephone", "title", "department",
            "mailingstreet", "mailingcity", "mailingstate", "mailingzip", "mailingcountry", "birthday", "description" };
        /// <summary>
        /// Outlook's date for "no birthday".
        /// </summary>
        static readonly DateTime noDate = new DateTime(4501, 1, 1);
        Utils olAddinUtils;

        /// <summary>
        /// Loads the contact from Outlook by entry id, so the item must exist in the MAPI store.
        /// </summary>
        public OutlookContactModel(string entryId)
        {
            olAddinUtils = new Utils();
            fillProperties();
            setOutlookId(entryId);
            load();
        }

        public OutlookContactModel(ContactItem contactItem)
        {
            olAddinUtils = new Utils();
            fillProperties();
            setOutlookId(contactItem.EntryID);
            load(contactItem);
        }

        public OutlookContactModel()
        {
            olAddinUtils = new Utils();
            fillProperties();
        }

        /// <summary>
        /// Builds the model from a CRM record. Mode must already be known, since load(Hashtable)
        /// reads it.
        /// </summary>
        public OutlookContactModel(Hashtable wsValues)
        {
            olAddinUtils = new Utils();
            fillProperties();
            load(wsValues);
        }

        public string FirstName { get; set; }
        public string LastName { get; set; }
        /// <summary>
        /// Null when the contact has none, so SyncModel never pairs two contacts on an empty
        /// address.
        /// </summary>
        public string EmailAddress { get; set; }
        public string SecondaryEmail { get; set; }
        public string OfficePhone { get; set; }
        public string MobilePhone { get; set; }
        public string HomePhone { get; set; }
        public string Title { get; set; }
        public string Department { get; set; }
        public string MailingStreet { get; set; }
        public string MailingCity { get; set; }
        public string MailingState { get; set; }
        public string MailingZip { get; set; }
        public string MailingCountry { get; set; }
        /// <summary>
        /// "yyyy-MM-dd", or empty when there is none.
        /// </summary>
        public string Birthday { get; set; }
        public string Description { get; set; }

        public override void load()
        {
            load((ContactItem)Utils.getOutlookApplicationObj().GetNamespace("MAPI").GetItemFromID(OutlookEntryId, null));
        }

        public void load(ContactItem contactItem)
        {
            FirstName = contactItem.FirstName;
            LastName = contactItem.LastName;
            EmailAddress = String.IsNullOrEmpty(contactItem.Email1Address) ? null : contactItem.Email1Address;
            SecondaryEmail = contactItem.Email2Address;
            OfficePhone = contactItem.BusinessTelephoneNumber;
            MobilePhone = contactItem.MobileTelephoneNumber;
            HomePhone = contactItem.HomeTelephoneNumber;
            Title = contactItem.JobTitle;
            Department = contactItem.Department;
            MailingStreet = contactItem.MailingAddressStreet;
            MailingCity = contactItem.MailingAddressCity;
            MailingState = contactItem.MailingAddressState;
            MailingZip = contactItem.MailingAddressPostalCode;
            MailingCountry = contactItem.MailingAddressCountry;
            Birthday = contactItem.Birthday.Date == noDate ? "" : contactItem.Birthday.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
            Description = contactItem.Body;
            LastModifiedTime = contactItem.LastModificationTime;
        }

        /// <summary>
        /// Fields the record lacks are empty.
        /// </summary>
        public void load(Hashtable wsValues)
        {
            for (int i = 0; i < propertyNames.Length; i++)
                GetType().GetProperty(propertyNames[i]).SetValue(this, (string)wsValues[fieldNames[i]] ?? "", null);
            if (EmailAddress.Length == 0)
                EmailAddress = null;

            _lastModifiedTime = Convert.ToDateTime((string)wsValues["modifiedtime"]);

            // In create mode the record is keyed by the CRM id in "_id". In every other mode "id"
            // is taken as the Outlook entry id.
            if (Mode == "create")
                ServerId = (string)wsValues["_id"];
            else
                setOutlookId((string)wsValues["id"]);
        }

        /// <summary>
        /// Any mode other than create, update or delete does nothing.
        /// </summary>
        public override void triggerOperation()
        {
            if (Mode == "create")
                create();
            else if (Mode == "update")
                update();
            else if (Mode == "delete")
                delete();
        }

        public override void create()
        {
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
            MAPIFolder folder = olAddinUtils.getOlFolderInstance(UserModel.getcurrentUserInfo().SyncContactsFolderId);
            saveItem((ContactItem)folder.Items.Add(OlItemType.olContactItem));
        }

        /// <summary>
        /// As in the calendar model, a failure (such as an item that no longer exists) is only
        /// logged.
        /// </summary>
        public void localUpdate()
        {
            try
            {
                saveItem((ContactItem)Utils.getOutlookApplicationObj().GetNamespace("MAPI").GetItemFromID(OutlookEntryId, null));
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
                ((ContactItem)Utils.getOutlookApplicationObj().GetNamespace("MAPI").GetItemFromID(OutlookEntryId, null)).Delete();
            }
            catch (System.Exception exception)
            {
                LogManager.writeToDebug(exception.Message);
                LogManager.writeToDebug(exception.StackTrace);
            }
        }

        /// <summary>
        /// Writes the model into the item and saves it; EntryID and LastModificationTime are read
        /// after Save, so they reflect the stored item.
        /// </summary>
        private void saveItem(ContactItem contactItem)
        {
            contactItem.FirstName = FirstName;
            contactItem.LastName = LastName;
            contactItem.Email1Address = EmailAddress;
            contactItem.Email2Address = SecondaryEmail;
            contactItem.BusinessTelephoneNumber = OfficePhone;
            contactItem.MobileTelephoneNumber = MobilePhone;
            contactItem.HomeTelephoneNumber = HomePhone;
            contactItem.JobTitle = Title;
            contactItem.Department = Department;
            contactItem.MailingAddressStreet = MailingStreet;
            contactItem.MailingAddressCity = MailingCity;
            contactItem.MailingAddressState = MailingState;
            contactItem.MailingAddressPostalCode = MailingZip;
            contactItem.MailingAddressCountry = MailingCountry;
            contactItem.Birthday = String.IsNullOrEmpty(Birthday) ? noDate : DateTime.Parse(Birthday, CultureInfo.InvariantCulture);
            contactItem.Body = Description;
            contactItem.Save();
            setOutlookId(contactItem.EntryID);
            LastModifiedTime = contactItem.LastModificationTime;
        }

        /// <summary>
        /// The remote operations differ only in Mode, which setWsValues copies into the value set.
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

            // "crmid" is sent only for a duplicate, tying this item to an existing CRM record.
            if (Duplicate)
                webServiceArray.Add("crmid", ServerId);

            webServiceArray.Add("id", OutlookEntryId);
            webServiceArray.Add("module", "Contacts");
            webServiceArray.Add("mode", Mode);

            // A delete sends only id, module and mode, with no "values" table.
            if (Mode != "delete")
            {
                Hashtable values = new Hashtable();
                for (int i = 0; i < propertyNames.Length; i++)
                    values.Add(fieldNames[i], GetType().GetProperty(propertyNames[i]).GetValue(this, null));

                // The CRM needs a last name, so a contact with a single name sends it as that.
                if (String.IsNullOrEmpty(LastName))
                {
                    values["lastname"] = FirstName;
                    values["firstname"] = "";
                }

                // The modification stamp is sent twice, once as local time and once as UTC.
                values.Add("lastmodifiedtime", LastModifiedTime.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture));
                values.Add("utclastmodifiedtime", LastModifiedTime.ToUniversalTime().ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture));
                webServiceArray.Add("values", values);
            }
            NorvivoWsValues = webServiceArray;
        }

        /// <summary>
        /// The properties shown side by side in ConflictResolution.
        /// </summary>
        public void fillProperties()
        {
            _properties = new ArrayList(propertyNames);
        }

        public override Hashtable getPropertyFieldMapping()
        {
            Hashtable propertyFieldMapping = new Hashtable();
            for (int i = 0; i < propertyNames.Length; i++)
                propertyFieldMapping.Add(propertyNames[i], fieldNames[i]);
            return propertyFieldMapping;
        }
    }
}
