/*
 * Parses a key=value report for one material cubby into public fields and renders them as text.
 * The constructor passes the raw string to processMaterialData, which reads the cubby number and
 * the installed and active flags first. It reads the material details only when the material is
 * installed, and otherwise fills them with placeholders.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace JalnoRia
{
    public class BriviViaMaterialInformation
    {
        public int Cubby;
        public int ID;
        public bool present;
        public bool active;
        /// <summary>
        /// Enum.Parse below matches report text to these names ignoring case, so "active" maps to
        /// ACTIVE; values count up from 0 in declaration order.
        /// </summary>
        public enum CubbyState
        {
            ACTIVE = 0,
			NEXT,
			CHANGE,
			AVAILABLE,
			INVALID,
			UNKNOWN,
			USED,
			GRACE,
			EXPIRED
        }
        public CubbyState state;
        public String type;
        public int batch;
        public int expiration;
        public double level;
        public String color;

        private BriviViaMaterialInformation()
        {
            //Hidden Default Constructor
        }

        public BriviViaMaterialInformation(String data)
        {
            processMaterialData(data);
        }

        private void processMaterialData(String data)
        {
            // The job report is paired the same way: even items are keys, odd items are values,
            // and a trailing unmatched item is dropped.
            String[] dataKeyValuePairs = (data.Split(new char[] { '=', '\n' }));
            Dictionary<String, String> dataDictionary = new Dictionary<string, string>();
            for (int i = 0; i < dataKeyValuePairs.Length / 2; i++)
            {
                dataDictionary.Add(dataKeyValuePairs[i * 2], dataKeyValuePairs[i * 2 + 1]);
            }

            if (dataDictionary.ContainsKey("Cubby"))
                Cubby = int.Parse(dataDictionary["Cubby"]);

            // bool.Parse accepts True or False in any letter case and throws on anything else; a
            // missing key counts as not installed.
            if (dataDictionary.ContainsKey("Installed"))
                present = bool.Parse(dataDictionary["Installed"]);
            else
                present = false;

            if (dataDictionary.ContainsKey("Active"))
                active = bool.Parse(dataDictionary["Active"]);
            else
                active = false;

            // For an installed cubby the State, Type, Batch, Expiration and Level keys must all
            // exist, because the indexer throws KeyNotFoundException for a missing key; only Color
            // is optional.
            if (present)
            {
                state = (CubbyState)Enum.Parse(typeof(CubbyState), dataDictionary["State"], true);
                type = dataDictionary["Type"];
                batch = int.Parse(dataDictionary["Batch"]);
                expiration = int.Parse(dataDictionary["Expiration"]);
                // The report writes a decimal point, so the level is read with the invariant
                // culture, whatever the machine's regional settings.
                level = double.Parse(dataDictionary["Level"], CultureInfo.InvariantCulture);

                if (dataDictionary.ContainsKey("Color"))
                    color = dataDictionary["Color"];
                else
                    color = "";
            }
            else
            {
                // An absent material is marked UNKNOWN with empty or zero details, so no values
                // from the report remain in these fields.
                state = CubbyState.UNKNOWN;
                type = "";
                batch = 0;
                expiration = 0;
                level = 0;
                color = "";
            }
        }

        /// <summary>
        /// Lists the fields one per line with each value in quotes; color is not included.
        /// </summary>
        public override String ToString()
        {
            String toRet = "Cubby = '" + Cubby.ToString() + "'\n";
            toRet += "ID = '" + ID.ToString() + "'\n";
            toRet += "isPresent = '" + (present ? "TRUE" : "FALSE") + "'\n";
            toRet += "isActive = '" + (active ? "TRUE" : "FALSE") + "'\n";
            toRet += "State = '" + state.ToString() + "'\n";
            toRet += "Type = '" + type + "'\n";
            toRet += "Batch = '" + batch.ToString() + "'\n";
            toRet += "Expiration = '" + expiration.ToString() + "'\n";
            toRet += "Level = '" + level.ToString() + "'\n";

            return toRet;
        }
    }
}
