using System;
using System.Collections.Generic;
using System.Text;

namespace Telsavex.ADOM.Common.Misc
{
    public class AdPathResolver
    {
        public const string ONE_LEVEL_UP_PLACEHOLDER = "../";
        
        private const string PROTOCOL_PREFFIX = @"LDAP://";

        private ICollection<KeyValuePair<string, string>> placeholdersValuesCollection; 
        // key - placeholder, value - replacement value

        public ICollection<KeyValuePair<string, string>> PlaceholdersValuesCollection
        {
            get
            {
                if (placeholdersValuesCollection == null)
                {
                    placeholdersValuesCollection = new List<KeyValuePair<string, string>>();
                }
                return placeholdersValuesCollection;
            }
        }

        /// <summary>
        /// Resolves the Ad Path by substituting place holders and taking into account "../" like expressions
        /// </summary>
        /// <param name="pathToResolve">The path to resolve</param>
        /// <returns>The resolved path</returns>
        public string ResolvePath(string pathToResolve)
        {
            StringBuilder sb = new StringBuilder(pathToResolve.Trim());

            //Substitute all lookup placeholders with their corresponding values. This will remove all special chars we use in the template path that would've messed up the parsing
            foreach (var placeholderRecord in PlaceholdersValuesCollection)
            {
                sb.Replace(placeholderRecord.Key, placeholderRecord.Value);
            }

            #region Handle directory removal

            //remove Ldap protocol
            sb.Replace(PROTOCOL_PREFFIX, String.Empty);
            
            var stringToWorkOn = sb.ToString();
            var seachStartIndex = 0;
            var numOfLevelsUp = 1;
    
            // Find all ../ in the sb other than the protocol one
            while ((seachStartIndex = stringToWorkOn.IndexOf(ONE_LEVEL_UP_PLACEHOLDER, seachStartIndex)) > -1 )
            {
                // for every ../ found
                numOfLevelsUp = 1;

                // SCENARIO 1 - Multilevel parent :
                // Verify whether there is another level above with no "," separator between
                // If present, calculate total number of levels to remove

                // get the number of appearances of '../' in series
                var index = seachStartIndex;
                for (; 
                    stringToWorkOn.Substring(index + ONE_LEVEL_UP_PLACEHOLDER.Length).StartsWith(ONE_LEVEL_UP_PLACEHOLDER, StringComparison.Ordinal);
                    index+=ONE_LEVEL_UP_PLACEHOLDER.Length)
                {
                    numOfLevelsUp++;
                }

                var endIndex = stringToWorkOn.IndexOf(ONE_LEVEL_UP_PLACEHOLDER, seachStartIndex + (numOfLevelsUp * ONE_LEVEL_UP_PLACEHOLDER.Length)); 
                if (endIndex < 0)
                {
                    endIndex = stringToWorkOn.Length - 1;
                }
                stringToWorkOn = RemoveTopLevels(stringToWorkOn, seachStartIndex, endIndex, numOfLevelsUp);
            }

            var result = stringToWorkOn.Trim(' ', ',');

            #endregion
            LogHelper.LogVerboseInformation(String.Format("AdPathResolver resolved path {0} to {1}", pathToResolve, PROTOCOL_PREFFIX + result));

            return PROTOCOL_PREFFIX + result;
        }

        private static string RemoveTopLevels(string source, int startIndex, int endIndex, int levelsToRemove)
        {
            var wrk = source;
            var newStart = startIndex;
            

            while (levelsToRemove > 0)
            {
                var tmp = wrk.IndexOf(',', newStart);
                if (tmp > -1 && tmp <= endIndex)
                {
                    newStart = tmp + 1;
                    levelsToRemove--;
                }
                else
                {
                    newStart = endIndex + 1;
                    break;
                }
            }

            return newStart != startIndex ? wrk.Remove(startIndex, newStart - startIndex) : source;
        }
    }
}
