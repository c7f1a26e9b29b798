/*
 * Maps an Outlook item, or a module name such as 'contacts', 'calendar' or 'tasks' compared after
 * ToLower, to the matching OutlookBaseModel subclass. The model is built from an Outlook item, an
 * item id, a Hashtable of values or nothing. Each method returns null when nothing matches, and
 * the name-based ones throw on a null module.
 */
using System;
using GarleNix.Models;
using System.Collections;

namespace GarleNix
{
    class ModelFactory
    {
        /// <summary>
        /// Picks the model by the item's runtime type. Anything other than a contact, appointment
        /// or task yields null.
        /// </summary>
        public static OutlookBaseModel getOutlookModel(Object item)
        {
            OutlookBaseModel objectValue = null;
            if(item is Microsoft.Office.Interop.Outlook.ContactItem)
                objectValue = new OutlookContactModel((Microsoft.Office.Interop.Outlook.ContactItem)item);
            else if(item is Microsoft.Office.Interop.Outlook.AppointmentItem)
                objectValue = new OutlookCalendarModel((Microsoft.Office.Interop.Outlook.AppointmentItem)item);
            // Unlike the tests above, this one is not chained with else, so it is evaluated even
            // after a contact or appointment test matched.
            if(item is Microsoft.Office.Interop.Outlook.TaskItem)
                objectValue = new OutlookTaskModel((Microsoft.Office.Interop.Outlook.TaskItem)item);
            return objectValue;
        }
        /// <summary>
        /// Casts by module name without checking the item's type. For example, module 'Tasks' with
        /// a ContactItem throws InvalidCastException.
        /// </summary>
        public static OutlookBaseModel getOutlookModel(String module, Object item)
        {
            OutlookBaseModel objectValue = null;
            if (module.ToLower()=="contacts")
                objectValue = new OutlookContactModel((Microsoft.Office.Interop.Outlook.ContactItem)item);
            else if (module.ToLower()=="calendar")
                objectValue = new OutlookCalendarModel((Microsoft.Office.Interop.Outlook.AppointmentItem)item);
            else if (module.ToLower()=="tasks")
                objectValue = new OutlookTaskModel((Microsoft.Office.Interop.Outlook.TaskItem)item);
            return objectValue;
        }
        /// <summary>
        /// Builds an empty model for the module, using the same constructors as
        /// getNorvivoModel(String).
        /// </summary>
        public static OutlookBaseModel getOutlookModel(String module)
        {
            OutlookBaseModel objectValue = null;
            if (module.ToLower() == "contacts")
                objectValue = new OutlookContactModel();
            else if (module.ToLower() == "calendar")
                objectValue = new OutlookCalendarModel();
            else if (module.ToLower() == "tasks")
                objectValue = new OutlookTaskModel();
            return objectValue;
        }

        /// <summary>
        /// Passes the id to each model's constructor, which decides how to resolve it.
        /// </summary>
        public static OutlookBaseModel getOutlookModel(String module, String itemId)
        {
            OutlookBaseModel objectValue = null;
            if (module.ToLower() == "contacts")
                objectValue = new OutlookContactModel(itemId);
            else if (module.ToLower() == "calendar")
                objectValue = new OutlookCalendarModel(itemId);
            else if (module.ToLower() == "tasks")
                objectValue = new OutlookTaskModel(itemId);
            return objectValue;
        }

        /// <summary>
        /// Builds the model from field values. For example, 'CALENDAR' lower-cases to 'calendar'
        /// and gives an OutlookCalendarModel.
        /// </summary>
        public static OutlookBaseModel getNorvivoModel(String module, Hashtable values)
        {
            OutlookBaseModel objectValue = null;
            if (module.ToLower() == "contacts")
                objectValue = new OutlookContactModel(values);
            else if (module.ToLower() == "calendar")
                objectValue = new OutlookCalendarModel(values);
            else if (module.ToLower() == "tasks")
                objectValue = new OutlookTaskModel(values);
            return objectValue;
        }

        /// <summary>
        /// Gives the same results as getOutlookModel(String) for the same module name.
        /// </summary>
        public static OutlookBaseModel getNorvivoModel(String module)
        {
            OutlookBaseModel objectValue = null;
            if (module.ToLower() == "contacts")
                objectValue = new OutlookContactModel();
            else if (module.ToLower() == "calendar")
                objectValue = new OutlookCalendarModel();
            else if (module.ToLower() == "tasks")
                objectValue = new OutlookTaskModel();
            return objectValue;
        }
    }
}
