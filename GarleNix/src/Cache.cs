/*
 * Process-wide static store, keyed by string, for module descriptions, module lists, per-module
 * field details and built field panels. clearCache resets all four collections together.
 */
using System.Collections;
using GarleNix.Models;
using System.Windows.Forms;
using System.Collections.Generic;
namespace GarleNix
{
    class Cache
    {
        public static Hashtable moduleDescriptionCache = new Hashtable();
        public static Dictionary<string, List<NorvivoModuleDescription>> modulesList = new Dictionary<string, List<NorvivoModuleDescription>>();
        public static Dictionary<string, List<NorvivoFieldDetails>> selectedModuleFields = new Dictionary<string, List<NorvivoFieldDetails>>();
        public static Dictionary<string, TableLayoutPanel> loadedModuleFields = new Dictionary<string, System.Windows.Forms.TableLayoutPanel>();
        /// <summary>
        /// Assigns fresh empty collections instead of clearing the existing ones, so any caller
        /// still holding a reference to an old collection keeps seeing its old entries.
        /// </summary>
        public static void clearCache()
        {
            Cache.moduleDescriptionCache = new Hashtable();
            Cache.modulesList = new Dictionary<string, List<NorvivoModuleDescription>>();
            Cache.selectedModuleFields = new Dictionary<string, List<NorvivoFieldDetails>>();
            Cache.loadedModuleFields = new Dictionary<string, TableLayoutPanel>();
        }
    }
}
