/*
 * Converts between a UID-to-license dictionary and a JSON document holding a Licenses array of
 * entries. The dictionary constructor builds the list that ExportToJson writes out. ImportFromJson
 * parses text back into both the list and a fresh dictionary. Both directions catch every
 * exception, write its message to the console and report failure through the return value.
 */
using System;
using System.Collections.Generic;
using System.Text.Json;

namespace EvteRia.Model
{
    /// <summary>
    /// A class to represent a list of licenses for exporting to JSON and importing from JSON.
    /// This class is simple and only contains fields/properties that are suitable for doing such JSON import and export.
    /// </summary>
    public class LicensesListForJson
    {
        public List<LicenseEntryForJson> Licenses { get; set; } = new();

        public LicensesListForJson()
        {
        }

        /// <summary>
        /// Adds one entry per pair, in the dictionary's enumeration order.
        /// </summary>
        public LicensesListForJson(Dictionary<string, string> licenseDictionary)
        {
            foreach (var item in licenseDictionary)
            {
                Licenses.Add(new LicenseEntryForJson
                {
                    UID = item.Key,
                    License = item.Value
                });
            }
        }

        /// <summary>
        /// Returns false and leaves Licenses unchanged when the text is malformed or is the JSON
        /// literal null. On success Licenses is replaced, and entries sharing a UID collapse with
        /// the later value winning. An entry with a null UID makes the indexer throw after Licenses
        /// was already replaced, so false comes back with a partly filled dictionary.
        /// </summary>
        public bool ImportFromJson(string json, out Dictionary<string, string> licenseDictionary)
        {
            licenseDictionary = new Dictionary<string, string>();
            try
            {
                var licensesList = JsonSerializer.Deserialize<LicensesListForJson>(json);
                if (licensesList != null)
                {
                    Licenses = licensesList.Licenses;
                    foreach (var item in Licenses)
                    {
                        licenseDictionary[item.UID] = item.License;
                    }
                    return true;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error during JSON deserialization: " + ex.Message);
            }
            return false;
        }

        public string ExportToJson()
        {
            try
            {
                // Serializes this object itself, so the output's root has a single Licenses
                // property.
                return JsonSerializer.Serialize(this, exportOptions);
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error during JSON serialization: " + ex.Message);
                return string.Empty;
            }
        }

        /// <summary>
        /// Shared by every export. Because it is a static field, it is initialized before any
        /// instance method can use it.
        /// </summary>
        private static readonly JsonSerializerOptions exportOptions = new()
        {
            WriteIndented = true
        };
    }
}
