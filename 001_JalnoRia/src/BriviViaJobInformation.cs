/*
 * Parses a newline-separated report of key=value lines describing one build job into public
 * fields, and formats those fields back into a readable multi-line summary. The public constructor
 * passes the raw text to processJobsData, which builds a key lookup and then copies each
 * recognised entry into its field, converting numbers as it goes. A key that is absent leaves its
 * field at the default, so a report can carry any subset of entries. ToString only reads the
 * fields that parsing has filled.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace JalnoRia
{
    public class BriviViaJobInformation
    {
        private const int sslPortNumber = 29742;
        public int JobKey;
        public String JobName;
        public String JobTitle;
        public String JobSubmitter;
        public String JobBuildMode;
        public int BuildEstimate;
        /// <summary>
        /// EmailOptionsInt keeps the raw bit mask from the report and EmailOptions holds the same
        /// mask decoded into flags; processJobsData writes both together.
        /// </summary>
        public EmailOptionsStruct EmailOptions;
        public int EmailOptionsInt;
        public double TotalWeightPart;
        public double TotalWeightPartB;
        public double TotalWeightSupport;
        public struct EmailOptionsStruct
        {
            public bool emailOnBuildStart;
            public bool emailOnBuildComplete;
            public bool emailOnBuildAbort;
            public bool emailOnLowCartridge;
            public bool emailOnAll;
        }
        public struct Extents
        {
            public double X, Y, Z;
        }
        public Extents extents;
        public String BuildPreviewImageFilePath;

        /// <summary>
        /// Being private, this constructor means every instance created outside the class is built
        /// from a report string.
        /// </summary>
        private BriviViaJobInformation()
        {
            //Hidden Default Constructor
        }

        public BriviViaJobInformation(String data)
        {
            processJobsData(data);
        }

        private void processJobsData(String data)
        {
            // The part weights start at zero so that the per-material fallbacks below add to a
            // known value.
            TotalWeightPart = 0;
            TotalWeightPartB = 0;

            // Splitting on both '=' and newline gives a flat array in which even indices are keys
            // and odd indices are their values, which holds only while each line contains exactly
            // one '='.
            String[] dataKeyValuePairs = (data.Split(new char[] { '=', '\n' }));
            Dictionary<String, String> dataDictionary = new Dictionary<string, string>();
            // Integer division drops a trailing unmatched item: "Name=A\nUser=B\n" splits into
            // five items, the last one empty, so 5 / 2 gives two pairs.
            for (int i = 0; i < dataKeyValuePairs.Length / 2; i++)
            {
                // Add throws ArgumentException when the same key appears twice in the report.
                dataDictionary.Add(dataKeyValuePairs[i * 2], dataKeyValuePairs[i * 2 + 1]);
            }

            // int.Parse throws on text that is not an integer, which aborts construction.
            if (dataDictionary.ContainsKey("Job Key"))
                JobKey = int.Parse(dataDictionary["Job Key"]);
            if (dataDictionary.ContainsKey("Name"))
                JobName = dataDictionary["Name"];
            if (dataDictionary.ContainsKey("Title"))
                JobTitle = dataDictionary["Title"];
            if (dataDictionary.ContainsKey("User"))
                JobSubmitter = dataDictionary["User"];
            if (dataDictionary.ContainsKey("BuildStyle"))
                JobBuildMode = dataDictionary["BuildStyle"];
            if (dataDictionary.ContainsKey("Build Estimate"))
                BuildEstimate = int.Parse(dataDictionary["Build Estimate"]);
            
            if (dataDictionary.ContainsKey("UserEmailOption"))
            {
                EmailOptionsInt = int.Parse(dataDictionary["UserEmailOption"]);
                // Each bit of the mask sets one flag; for example 5 (0x1 | 0x4) turns on build
                // start and build abort only.
                EmailOptions.emailOnBuildStart = ((EmailOptionsInt & 0x1) != 0 );
                EmailOptions.emailOnBuildComplete = ((EmailOptionsInt & 0x2) != 0 );
                EmailOptions.emailOnBuildAbort = ((EmailOptionsInt & 0x4) != 0 );
                EmailOptions.emailOnLowCartridge = ((EmailOptionsInt & 0x8) != 0 );
                // True only when all four low bits are set. For example 0x2 gives false for
                // start, abort, low cartridge and emailOnAll.
                EmailOptions.emailOnAll = ((EmailOptionsInt & 0xF) == 0xF );
            }

            // A total weight takes priority when present, and the per-material weight is used only
            // without it. With both Total Part Weight=2.5 and Material 1 Weight=1.0 the result is
            // 2.5.
            if(dataDictionary.ContainsKey("Total Part Weight"))
            {
                // The report always writes a decimal point, so every number is parsed with the
                // invariant culture, whatever the machine's regional settings.
                TotalWeightPart = double.Parse(dataDictionary["Total Part Weight"], CultureInfo.InvariantCulture);
            } 
            else if(dataDictionary.ContainsKey("Material 1 Weight"))
            {
                TotalWeightPart += double.Parse(dataDictionary["Material 1 Weight"], CultureInfo.InvariantCulture);
            }

            // The second part weight follows the same precedence, preferring the total over
            // Material 2 Weight.
            if(dataDictionary.ContainsKey("Total PartB Weight"))
            {
                TotalWeightPartB = double.Parse(dataDictionary["Total PartB Weight"], CultureInfo.InvariantCulture);
            } 
            else if(dataDictionary.ContainsKey("Material 2 Weight"))
            {
                TotalWeightPartB += double.Parse(dataDictionary["Material 2 Weight"], CultureInfo.InvariantCulture);
            }

            // Support weight has no fallback, so it keeps its prior value, zero for a new
            // instance, when the key is absent.
            if(dataDictionary.ContainsKey("Total Support Weight"))
            {
                TotalWeightSupport = double.Parse(dataDictionary["Total Support Weight"], CultureInfo.InvariantCulture);
            }

            // Each extent is read on its own, so a missing axis leaves that coordinate at zero.
            if(dataDictionary.ContainsKey("X Extent"))
            {
                extents.X = double.Parse(dataDictionary["X Extent"], CultureInfo.InvariantCulture);
            }
            if(dataDictionary.ContainsKey("Y Extent"))
            {
                extents.Y = double.Parse(dataDictionary["Y Extent"], CultureInfo.InvariantCulture);
            }
            if(dataDictionary.ContainsKey("Z Extent"))
            {
                extents.Z = double.Parse(dataDictionary["Z Extent"], CultureInfo.InvariantCulture);
            }

            // The preview path is stored exactly as written in the report.
            if (dataDictionary.ContainsKey("BuildFilePreview"))
            {
                BuildPreviewImageFilePath = dataDictionary["BuildFilePreview"];
            }
        }

        /// <summary>
        /// Numbers here are formatted with the current culture, unlike the invariant parsing above,
        /// so 2.5 can print as 2,5 on some machines. Weights are labelled in pounds, extents in
        /// inches and the estimate in seconds.
        /// </summary>
        public override String ToString()
        {
            String toRet = "JobKey = '" + JobKey.ToString() + "'\n";
            toRet += "JobName = '" + JobName + "'\n";
            toRet += "Image File Path '" + BuildPreviewImageFilePath + "'\n";
            toRet += "JobSubmitter = '" + JobSubmitter + "'\n";
            toRet += "JobBuildMode = '" + JobBuildMode + "'\n";
            toRet += "BuildEstimate = '" + BuildEstimate + "' seconds\n";
            toRet += "EmailOptionsInt = '" + EmailOptionsInt + "'\n";
            toRet += "Email on Build Start = " + ((EmailOptions.emailOnBuildStart) ? "true" : "false") + "\n";
            toRet += "Email on Build Complete = " + ((EmailOptions.emailOnBuildComplete) ? "true" : "false") + "\n";
            toRet += "Email on Build Abort = " + ((EmailOptions.emailOnBuildAbort) ? "true" : "false") + "\n";
            toRet += "Email on Low Cartridge = " + ((EmailOptions.emailOnLowCartridge) ? "true" : "false") + "\n";
            toRet += "Email on All = " + ((EmailOptions.emailOnAll) ? "true" : "false") + "\n";
            toRet += "TotalWeightPart = '" + TotalWeightPart + "' lbs\n";
            toRet += "TotalWeightPartB = '" + TotalWeightPartB + "' lbs\n";
            toRet += "TotalWeightSupport = '" + TotalWeightSupport + "' lbs\n";
            toRet += "Extent X = '" + extents.X + "' inches\n";
            toRet += "Extent Y = '" + extents.Y + "' inches\n";
            toRet += "Extent Z = '" + extents.Z + "' inches\n";

            return toRet;
        }
    }
}
