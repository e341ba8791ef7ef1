/*
 * Expands a text template by replacing keyword tokens with values read from the registry, the
 * directory, the clock, the operating system and user-defined settings. Each pass masks quoted
 * text, records the position of every token it finds, replaces tokens from the rightmost to the
 * leftmost so that earlier indexes stay valid, and then restores the masked text. Passes repeat
 * while something is replaced, so values that themselves contain tokens are expanded too, up to a
 * fixed cap. Token arguments are cut from the text after a keyword and expanded recursively before
 * use. Double quotes are stripped only at the very end.
 */
using System;
using System.Collections.Generic;
using System.DirectoryServices;
using System.Text;
using System.Text.RegularExpressions;

using Microsoft.Win32;

using Telsavex.ADOM.Common;
using Telsavex.ADOM.Common.Helpers;

namespace Telsavex.Adom.Service.Commands
{
    /// <summary>
    /// This class impelemnts a description template resolver. Its main target is to resolve the description template used for description
    /// updates, but it could be used to resolve any template.
    /// See GeneratateDescription() for details.
    /// </summary>
    public static class DescriptionUpdateTemplateResolver
    {
        /// <summary>
        /// Cap on passes in ResolvePlaceholdersCyclic. It stops templates whose replacements keep
        /// producing new tokens, such as a registry value that contains REGISTRY again, from
        /// looping forever.
        /// </summary>
        private const int MAXIMUM_RESOLVE_ITERATIONS = 13;
        /// <summary>
        /// Non-greedy, so each match spans from one double quote to the nearest other one. With
        /// RightToLeft, pairing starts from the rightmost quote.
        /// </summary>
        private const string REGEX_QOUTED_STRINGS_PATTERN = "\".*?\"";
        /// <summary>
        /// String.Format turns index 0 into -@%$0%$@-. The mask has no spaces or commas, so the
        /// argument scan never splits a masked quoted string.
        /// </summary>
        private const string QUOTED_STRINGS_REPLACEMENT_FORMAT = "-@%${0}%$@-";

        /// <summary>
        /// Generates description by taking the description templateand registering placeholders
        /// </summary>
        /// <param name="descriptionTemplte">The description teapmlate to resolve</param>
        /// <param name="userName">The username used when resolving directory user attributes</param>
        /// <param name="userDomain">The domain of the user used when resolving directory user attributes</param>
        /// <returns>A valid description on SUCCESS, a null value otherwise (when an error occures or thre is no valuble resolving)</returns>
        public static string GeneratateDescription(string descriptionTemplte, string userName, string userDomain)
        {
            // Any exception from the passes is logged here and turned into a null result,
            // including the one SortedList.Add throws when two tokens share a start position.
            try
            {
                if (String.IsNullOrEmpty(descriptionTemplte))
                {
                    return null;
                }

                StringBuilder template = new StringBuilder(descriptionTemplte);
                // The success flag is not checked, so when the pass cap is reached the partly
                // resolved text is still returned.
                ResolvePlaceholdersCyclic(ref template, userName, userDomain);
                // Quotes survive every pass because each pass restores the quoted text it masked.
                // They are all removed only here, after the last pass.
                return template.Replace("\"", String.Empty).ToString();
            }
            catch (Exception ex)
            {
                LogHelper.LogError(ex);
                return null;
            }
        }

        /// <summary>
        /// Generates the description using the current global and common data
        /// </summary>
        public static string GeneratateDescription()
        {
            // Without initialized user data nothing is resolved and null is returned, even for
            // templates that need no user attributes.
            if(GlobalData.UserDataInitialized)
            {
                return GeneratateDescription(SettingsManager.DescriptionUpdate.DescriptionTemplate,GlobalData.UserName,GlobalData.UserDomain);
            }
            return null;
        }

        #region Resolve Methods

        /// <summary>
        /// Returns false only when the cap was hit. A template with no tokens makes zero successful
        /// passes and still returns true, which ResolveArgument relies on to accept plain
        /// arguments.
        /// </summary>
        private static bool ResolvePlaceholdersCyclic(ref StringBuilder template, string userName, string userDomain)
        {
            int i = 0;
            while (ResolvePlaceholders(ref template, userName, userDomain))
            {
                // The check happens before the increment. Passes returning true compare i = 0..12
                // and continue, and the fourteenth such pass sees 13 and breaks, so at most
                // fourteen passes run.
                if (i++ >= MAXIMUM_RESOLVE_ITERATIONS)
                {
                    break;
                }
            }

            // i reaches 13 after thirteen successful passes. The warning and false therefore also
            // follow when the fourteenth pass finds nothing more to replace.
            if (i >= MAXIMUM_RESOLVE_ITERATIONS)
            {
                LogHelper.LogWarning("The description template seems to be invalid. Please make sure that all the arguments needed for the specified source are provided");
                return false;
            }
            
            return true;
        }

        /// <summary>
        /// Runs one pass and returns true if at least one token was replaced in it.
        /// </summary>
        private static bool ResolvePlaceholders(ref StringBuilder template, string userName, string userDomain)
        {
            // The token objects are built anew on every pass. The directory token captures the
            // user for its attribute lookups.
            List<PlaceholderAndArguments> placeholders = new List<PlaceholderAndArguments>()
                                                            {
                                                                new RegistrySourcePlaceholder(),
                                                                new DirectorySourcePlaceholder(userName, userDomain),
                                                                new DateSourcePlaceholder(),
                                                                new TimeSourcePlaceholder(),
                                                                new OperatingSystemVersionSourcePlaceholder(),
                                                                new OperatingSystemNameSourcePlaceholder(),
                                                       };

            // UDF tokens are read from the settings on each pass, after the built-in ones. List
            // order only sets the order of discovery, since positions are sorted afterwards.
            placeholders.AddRange(UdfSourcePlaceholder.GetAllUdfSourcePlaceholders());

            // A fresh context means masks are numbered from 0 again and no positions carry over
            // from earlier passes.
            ResolveContext context = new ResolveContext(userName, userDomain);

            // Masking comes first so that keywords, commas and spaces inside quotes are not taken
            // as tokens or argument boundaries.
            ReplaceQuotedStrings(template, context);

            FindPlaceholders(template.ToString(), context, placeholders);

            bool isTemplateSuccessfullyResolved = false;
            if (context.PlaceholderStartingPositions.Count > 0)
            {
                // Upper bound for the current token's argument scan. It is the template end for
                // the rightmost token, then the start of the token to its right, so one token's
                // arguments never run into the next.
                int placeholdersEndPosition = template.Length;
                // Snapshot of the masked text. Because edits go right to left, the text before the
                // current start position is still identical in the snapshot and the builder.
                string templateStr = template.ToString();
                // Keys are kept ascending, so walking from the last key handles tokens right to
                // left.
                for (int i = context.PlaceholderStartingPositions.Keys.Count - 1; i >= 0; i--)
                {
                    int placeholderStartPosition = context.PlaceholderStartingPositions.Keys[i];
                    // The same token object is stored once per occurrence, so its Arguments are
                    // overwritten for each occurrence just before that occurrence is resolved.
                    PlaceholderAndArguments placeholderAndArguments = context.PlaceholdersList[context.PlaceholderStartingPositions[placeholderStartPosition]];

                    int placeholderEndIndex;
                    // A token is replaced only if its arguments are found and every one of them
                    // expands. Otherwise its text stays as written for this pass.
                    if (GatherPlaceholderArguments(templateStr,
                                                   placeholderStartPosition,
                                                   placeholdersEndPosition,
                                                   out placeholderEndIndex,
                                                   placeholderAndArguments)
                        && placeholderAndArguments.ResolveArguments(context))
                    {
                        // The end index is inclusive, hence the +1. With DIRECTORY,User,mail at 0
                        // and end 18, nineteen characters are removed.
                        template.Remove(placeholderStartPosition, placeholderEndIndex - placeholderStartPosition + 1);
                        template.Insert(placeholderStartPosition, ResolvePlaceholder(placeholderAndArguments));
                        isTemplateSuccessfullyResolved = true;
                    }

                    // Set even when the token was not replaced, so a failed token still bounds the
                    // scan of the token to its left.
                    placeholdersEndPosition = placeholderStartPosition;
                }
            }
            else
            {
                isTemplateSuccessfullyResolved = false;
            }

            // Restores the quoted text with its quotes, so the next pass sees it and masks it
            // again.
            template = ResolveQuotedStrings(template, context);

            return isTemplateSuccessfullyResolved;
        }

        /// <summary>
        /// State of a single pass: the user for argument expansion, the token positions found in
        /// the masked text, and the map from masks back to the original text.
        /// </summary>
        private class ResolveContext
        {
            public readonly string UserName;
            public readonly string UserDomain;

            /// <summary>
            /// Maps a start position to an index into PlaceholdersList. SortedList.Add throws if
            /// two tokens start at the same position.
            /// </summary>
            public readonly SortedList<int, int> PlaceholderStartingPositions = new SortedList<int, int>(new IntegerComparer());
            public readonly List<PlaceholderAndArguments> PlaceholdersList = new List<PlaceholderAndArguments>();
            /// <summary>
            /// Keys are masks built from QUOTED_STRINGS_REPLACEMENT_FORMAT. Values are the original
            /// quoted text, quotes included.
            /// </summary>
            public readonly Dictionary<string, string> ReplacementsMap = new Dictionary<string, string>();

            public ResolveContext(string userName, string userDomain)
            {
                UserName = userName;
                UserDomain = userDomain;
            }

            public void AddNewPlaceholder(PlaceholderAndArguments placeholder, int startingPosition)
            {
                PlaceholdersList.Add(placeholder);
                PlaceholderStartingPositions.Add(startingPosition, PlaceholdersList.Count - 1);
            }
        }

        
        private static string ResolvePlaceholder(PlaceholderAndArguments placeholderAndArguments)
        {
            return placeholderAndArguments.Resolve();
        }

        private static void ReplaceQuotedStrings(StringBuilder template, ResolveContext context)
        {
            // Matching right to left means each replacement changes only text to the right of the
            // matches still to come, so their Index values from the original string stay valid.
            Regex quotedStringsRegex = new Regex(REGEX_QOUTED_STRINGS_PATTERN, RegexOptions.RightToLeft);

            Match m = quotedStringsRegex.Match(template.ToString());
            int i = 0;
            while (m.Success)
            {
                // The rightmost quoted string gets mask 0, the next one to its left mask 1, and so
                // on. With an odd number of quotes, the leftmost quote stays unmatched and
                // unmasked.
                string replacement = String.Format(QUOTED_STRINGS_REPLACEMENT_FORMAT, i++);
                context.ReplacementsMap.Add(replacement, m.Captures[0].Value);
                template.Remove(m.Index, m.Length);
                template.Insert(m.Index, replacement);

                m = m.NextMatch();
            }
        }

        /// <summary>
        /// Replaces every mask with its original text. It is also applied to single arguments,
        /// which are cut from the masked text and may carry masks.
        /// </summary>
        private static StringBuilder ResolveQuotedStrings(StringBuilder input, ResolveContext context)
        {
            foreach (var pair in context.ReplacementsMap)
            {
                input = input.Replace(pair.Key, pair.Value);
            }

            return input;
        }

        /// <summary>
        /// Works on the masked snapshot. Through argumentsEndIndex it reports the inclusive last
        /// index of the token together with its arguments.
        /// </summary>
        private static bool GatherPlaceholderArguments(string description, int startPosition, int endPosition, out int argumentsEndIndex, PlaceholderAndArguments placeholderAndArguments)
        {
            // Only tokens without an end delimiter are handled. Every shown token type leaves it
            // null, and FindPlaceholder never records types that set one.
            if (String.IsNullOrEmpty(placeholderAndArguments.PlaceholderEndDelimiter))
            {
                if (placeholderAndArguments.NumberOfArguments > 0)
                {
                    // Asks for one piece more than the argument count, because the first piece is
                    // the text between the keyword and the first delimiter, which FindPlaceholder
                    // has checked to be empty or spaces.
                    List<string> args = FindDelimitedArguments(description, startPosition + placeholderAndArguments.SourcePlaceholder.Length, endPosition, placeholderAndArguments.NumberOfArguments + 1, placeholderAndArguments.ArgumentDelimiter, out argumentsEndIndex);

                    if (args != null && argumentsEndIndex > 0 && args.Count > 0)
                    {
                        
                        // Drops that leading piece, leaving exactly NumberOfArguments values,
                        // still untrimmed.
                        args.RemoveAt(0);
                        placeholderAndArguments.Arguments = args.ToArray();
                        return true;
                    }
                    return false;
                }
                // For a token without arguments the end is the keyword's last character: %Date%
                // starting at 4 ends at 9.
                argumentsEndIndex = startPosition + placeholderAndArguments.SourcePlaceholder.Length - 1;
                return true;
            }

            argumentsEndIndex = -1;
            return false;
        }

        /// <summary>
        /// Collects numberOfArguments pieces. All but the last end at the next delimiter; the last
        /// ends before the first space after it, or at endPosition. Returns null when delimiters
        /// run short or the last piece is blank.
        /// </summary>
        private static List<string> FindDelimitedArguments(string description, int startPosition, int endPosition, uint numberOfArguments, string argumentDelimiter, out int argumentsEndIndex)
        {
            int argumentDelimiterPosition;

            int nextArgumentStartPosition = startPosition;
            List<string> args = new List<string>((int)numberOfArguments);
            // The count argument keeps each search inside the region that ends at endPosition.
            while ((argumentDelimiterPosition = description.IndexOf(argumentDelimiter, nextArgumentStartPosition, endPosition - nextArgumentStartPosition)) > -1)
            {
                // Once only the last piece is left the loop stops, so any further delimiters
                // become part of the last piece.
                if (numberOfArguments > 1)
                {
                    --numberOfArguments;
                    args.Add(description.Substring(nextArgumentStartPosition, argumentDelimiterPosition - nextArgumentStartPosition));
                    nextArgumentStartPosition = argumentDelimiterPosition + argumentDelimiter.Length;
                }
                else
                {
                    break;
                }
            }


            // Example: DIRECTORY,User,mail x with start 9 and 3 pieces yields an empty piece, User
            // at 10..13 and mail at 15..18, stopping at the space at 19.
            if (numberOfArguments == 1)
            {
                argumentsEndIndex = -1;
                //in order to eliminate the spaces until the next argument
                for (int i = nextArgumentStartPosition; i < endPosition; ++i)
                {
                    // Leading spaces are skipped only to find where the value begins. The
                    // substring below still starts at nextArgumentStartPosition, so the spaces
                    // stay in the value and the token classes trim them.
                    if (description[i] != ' ')
                    {
                        // When no space follows, IndexOf returns -1 and this gives -2. The next
                        // check turns that into the last index before endPosition.
                        argumentsEndIndex = description.IndexOf(" ", i, endPosition - i) - 1;
                        if (argumentsEndIndex < 0)
                        {
                            argumentsEndIndex = endPosition - 1;
                        }
                        break;
                    }
                }

                // Stays -1 when the rest of the region is only spaces, which makes the result
                // null.
                if (argumentsEndIndex > -1)
                {
                    args.Add(description.Substring(nextArgumentStartPosition, argumentsEndIndex - nextArgumentStartPosition + 1));
                    return args;
                }
            }
            else
            {
                //placeholder with wrong number of delimitied arguments
                argumentsEndIndex = -1;
            }
            return null;
        }

        /// <summary>
        /// Records every occurrence of each token type in the masked text.
        /// </summary>
        private static void FindPlaceholders(string template, ResolveContext contex, IEnumerable<PlaceholderAndArguments> placeholders)
        {
            foreach (var placeholder in placeholders)
            {
                int index = 0;
                //find all the occurences of the placeholder in the description
                while (FindPlaceholder(ref index, placeholder, template, contex))
                {
                    // Stops once the next search would start at the final character or beyond,
                    // where no token of two or more characters can begin.
                    if (index >= template.Length - 1 || index <= 0)
                    {
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Returns true while the search should go on, and advances startPosition. Returns false
        /// when no further occurrence exists or the token type uses an end delimiter.
        /// </summary>
        private static bool FindPlaceholder(ref int startPosition, PlaceholderAndArguments placeholder, string description, ResolveContext contex)
        {
            int placeholderStartPosition = description.IndexOf(placeholder.SourcePlaceholder, startPosition);
            if (placeholderStartPosition > -1)
            {
                //check for spaces between the source placeholder and the argument(s)
                if (!String.IsNullOrEmpty(placeholder.ArgumentDelimiter) && placeholder.NumberOfArguments > 0)
                {
                    // If no delimiter follows, this is -1 and the loop below does not run, so the
                    // occurrence is recorded. GatherPlaceholderArguments later finds too few
                    // delimiters and leaves it in place.
                    int firstArgumentDilimiterPosition = description.IndexOf(placeholder.ArgumentDelimiter, placeholderStartPosition + placeholder.SourcePlaceholder.Length);
                    // Only spaces may separate the keyword from the first delimiter. DIRECTORY
                    // ,User,mail counts as a token, while DIRECTORYX,User,mail is treated as plain
                    // text.
                    for (int i = placeholderStartPosition + placeholder.SourcePlaceholder.Length; i < firstArgumentDilimiterPosition; ++i)
                    {
                        if (description[i] != ' ')
                        {
                            startPosition = placeholderStartPosition + placeholder.SourcePlaceholder.Length; // plain text: look further
                            return true;
                        }
                    }
                }

                int placeholderArgumentsEndPosition;
                if (String.IsNullOrEmpty(placeholder.PlaceholderEndDelimiter))
                {
                    placeholderArgumentsEndPosition = placeholderStartPosition + placeholder.SourcePlaceholder.Length;
                }
                else
                {
                    return false;
                }

                contex.AddNewPlaceholder(placeholder, placeholderStartPosition);
                startPosition = placeholderArgumentsEndPosition;
                return true;
            }
            return false;
        }
        #endregion

        #region Placeholders definitions
        /// <summary>
        /// Base for all token kinds. Subclasses supply the keyword, the argument count and Resolve,
        /// and the base expands the gathered arguments.
        /// </summary>
        private abstract class PlaceholderAndArguments
        {
            /// <summary>
            /// Inserted in place of a value that could not be read. INVALID_ARGUMENT is used for an
            /// unrecognized directory object class.
            /// </summary>
            protected const string NOT_EVALUATED = "#N\\A#";
            protected const string INVALID_ARGUMENT = "#I\\A#";
            protected const string DELIMITER = ",";
            
            /// <summary>
            /// Filled by GatherPlaceholderArguments for each occurrence. It stays null for tokens
            /// without arguments.
            /// </summary>
            public string[] Arguments;
            public abstract string SourcePlaceholder { get; }
            public abstract uint NumberOfArguments { get; }
            public abstract string Resolve();

            public virtual string PlaceholderEndDelimiter
            {
                get { return null; }
            }
            public virtual string ArgumentDelimiter
            {
                get { return DELIMITER; }
            }


            public bool ResolveArguments(ResolveContext context)
            {
                // Tokens without arguments return before the loop, which matters because their
                // Arguments is null.
                if (NumberOfArguments == 0)
                {
                    return true;
                }

                for (int i = 0; i < Arguments.Length; ++i)
                {
                    string newArg = ResolveArgument(Arguments[i], context);

                    if (newArg != null)
                    {
                        Arguments[i] = newArg;
                    }
                    else
                    {
                        // One failed argument fails the whole token, leaving it unreplaced.
                        // Arguments already expanded keep their new values, but the next
                        // occurrence overwrites the array.
                        return false;
                    }
                }

                return true;
            }

            protected virtual string ResolveArgument(string argumentValue, ResolveContext context)
            {
                StringBuilder resolvedArgument = new StringBuilder(argumentValue);
                // Unmasks with the enclosing pass's map before the recursive expansion, which then
                // masks again with its own fresh context.
                resolvedArgument = ResolveQuotedStrings(resolvedArgument, context);

                // Recurses through the same pass logic. It returns false only when the pass cap is
                // hit, so an argument that keeps expanding leaves the token unreplaced.
                bool successfulResolve = ResolvePlaceholdersCyclic(ref resolvedArgument, context.UserName, context.UserDomain);

                if (successfulResolve)
                {
                    // Quotes are removed so that a quoted argument, such as a registry path
                    // containing spaces, reaches the token without them.
                    return resolvedArgument.Replace("\"", String.Empty).ToString();
                }
                return null;
            }
        }

        
        /// <summary>
        /// Reads a user attribute or an attribute of the machine's directory site. The two
        /// arguments are the object class and the attribute name.
        /// </summary>
        private class DirectorySourcePlaceholder : PlaceholderAndArguments
        {
            public enum ActiveDirectoryObjectClass
            {
                User,
                Site,
                Unknown
            }

            private const string SOURCE_PLACEHOLDER = "DIRECTORY";

            private readonly string UserName;
            private readonly string UserDomain;

            public DirectorySourcePlaceholder(string userName, string userDomain)
            {
                UserName = userName;
                UserDomain = userDomain;
            }

            public override string SourcePlaceholder
            {
                get { return SOURCE_PLACEHOLDER;}
            }

            public override uint NumberOfArguments
            {
                get { return 2; }
            }

            public ActiveDirectoryObjectClass ObjectClass
            {
                get
                {
                    try
                    {
                        // Parsing ignores case and surrounding spaces. Enum.Parse also accepts
                        // numbers, so an undefined number or the name Unknown falls to the default
                        // branch of Resolve.
                        return (ActiveDirectoryObjectClass)Enum.Parse(typeof(ActiveDirectoryObjectClass), Arguments[0].Trim(), true);
                    }
                    catch (Exception)
                    {
                        return ActiveDirectoryObjectClass.Unknown;
                    }
                }
            }

            public string AttributeName
            {
                get { return Arguments[1].Trim(); }
            }

            public override string Resolve()
            {
                switch (ObjectClass)
                {
                    case ActiveDirectoryObjectClass.User:
                        // An empty attribute name skips this check and goes straight on to the
                        // lookup.
                        if (AttributeName.Length > 0 && String.IsNullOrEmpty(UserName))
                        {
                            LogHelper.LogUserNotification("User Attributes in Description will not be updated : The client application did not successfully provided the service withthe user's username when it initialized communication or did not start at all");
                            return NOT_EVALUATED;
                        }

                        try
                        {
                            ResultPropertyValueCollection valueCollection = AdHelper.GetUserAttribute(AttributeName, UserName, UserDomain);
                            if (valueCollection != null && valueCollection.Count > 0)
                            { 
                                // Only the first value is used. A value that is not a string
                                // throws on the cast and ends in the catch below.
                                return (string)valueCollection[0];
                            }

                            LogHelper.LogClassFailure(GetType().Name, "failed to get user attribute!User is :"
                                                                        + UserName + "@" + UserDomain
                                                                        + " , attribute is :" + AttributeName);
                            return NOT_EVALUATED;
                        }
                        catch (Exception ex)
                        {
                            LogHelper.LogClassFailure(GetType().Name, "failed to get user attribute!User is :"
                                                                        + UserName + "@" + UserDomain 
                                                                        + " and attribute is :" + AttributeName);

                            LogHelper.LogError(ex);
                            return NOT_EVALUATED;
                        }

                    case ActiveDirectoryObjectClass.Site:
                        try
                        {
                            // Indexing or cast failures are caught the same way as lookup failures
                            // and produce NOT_EVALUATED.
                            return (string)AdHelper.GetSiteAttribute(AttributeName,
                                                                                AdHelper.GetMachineAdSite(),
                                                                                SettingsManager.General.Domain)[0];
                        }
                        catch (Exception ex)
                        {
                            LogHelper.LogClassFailure(GetType().Name, "failed to get attribute!");
                            LogHelper.LogError(ex);
                            return NOT_EVALUATED;
                        }


                    default:
                        return INVALID_ARGUMENT;
                }
            }
        }

        /// <summary>
        /// Reads a registry value. The single argument is the full path, ending in the value name.
        /// </summary>
        private class RegistrySourcePlaceholder : PlaceholderAndArguments
        {
            private const string SOURCE_PLACEHOLDER = "REGISTRY";

            public override uint NumberOfArguments
            {
                get { return 1; }
            }

            public string RegistryPath
            {
                get
                {
                    return Arguments[0].Trim();
                }
            }

            public override string SourcePlaceholder
            {
                get { return SOURCE_PLACEHOLDER; }
            }

            public override string Resolve()
            {
                return GetRegistryValue(RegistryPath, NOT_EVALUATED);
            }

            private static string GetRegistryValue(string registryEntryPath, string defaultValue)
            {

                // Splits at the last backslash: what follows is the value name, and everything
                // before it is the key path.
                int lastBs = registryEntryPath.LastIndexOf('\\');
                if (lastBs < 0)
                {
                    return defaultValue;
                }

                string registryEntry = registryEntryPath.Substring(lastBs + 1);
                int pathLength = registryEntryPath.Length - 1 - lastBs;
                // Example: for HKEY_LOCAL_MACHINE\SOFTWARE\App\Ver (length 35), lastBs is 31 and
                // pathLength is 3, so the key path is the first 32 characters, trailing backslash
                // included.
                string registryPath = registryEntryPath.Substring(0, registryEntryPath.Length - pathLength);
                try
                {
                    // Registry.GetValue returns the default when the value name is missing and
                    // null when the key does not exist. An unknown root key name throws and is
                    // caught below.
                    var v = Registry.GetValue(registryPath, registryEntry, defaultValue);
                    if (v != null) // check, maybe the registry path or entry is NULL 
                    {
                        return v.ToString();

                    }
                    else
                    {
                        return defaultValue;
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.LogError(ex);
                    return defaultValue;
                }
            }
        }

        /// <summary>
        /// User-defined token from settings. %name% is replaced by the configured value, and later
        /// passes expand that value further if it contains tokens.
        /// </summary>
        private class UdfSourcePlaceholder : PlaceholderAndArguments
        {
            private const string UDF_PREFIX = "%";
            private const string UDF_SUFFIX = "%";

            private readonly string udf;
            private readonly string udfResolveValue;

            public UdfSourcePlaceholder(string udf, string udfResolveValue)
            {
                if (String.IsNullOrEmpty(udf))
                {
                    // Empty names are rejected. GetAllUdfSourcePlaceholders filters them out
                    // first, so this throw is not reached from there.
                    throw new ArgumentException();
                }

                this.udf = udf;
                this.udfResolveValue = udfResolveValue;
            }

            public override string SourcePlaceholder
            {
                get { return UDF_PREFIX + udf + UDF_SUFFIX; }
            }

            public override uint NumberOfArguments
            {
                get { return 0; }
            }

            public override string Resolve()
            {
                return udfResolveValue;
            }

            public static List<PlaceholderAndArguments> GetAllUdfSourcePlaceholders()
            {
                Dictionary<string, string> udfPlaceholderDictionary = SettingsManager.DescriptionUpdate.UdfDictionary;
                // When no dictionary is configured there are no UDF tokens.
                if (udfPlaceholderDictionary != null)
                {
                    List<PlaceholderAndArguments> placeholdersList = new List<PlaceholderAndArguments>(udfPlaceholderDictionary.Count);

                    foreach (KeyValuePair<string, string> udfPlaceholderPair in udfPlaceholderDictionary)
                    {
                        if (!String.IsNullOrEmpty(udfPlaceholderPair.Key) && !IsInConflictWithExistingPlaceholders(udfPlaceholderPair.Key))
                        {
                            placeholdersList.Add(new UdfSourcePlaceholder(udfPlaceholderPair.Key, udfPlaceholderPair.Value));
                        }
                    }
                    return placeholdersList;
                }

                return new List<PlaceholderAndArguments>(0);
            }

            /// <summary>
            /// A UDF named Date would produce %Date%, the same text as the date token, so both
            /// would be recorded at one position and SortedList.Add would throw. The comma is the
            /// argument delimiter. The check is a case-sensitive substring test, so a name like
            /// MyDate is rejected too.
            /// </summary>
            private static readonly string[] FORBIDDEN_VALUES = new string[] {
                                                                                    DELIMITER, 
                                                                                    "Date",
                                                                                    "Time",
                                                                                    "OS_VERSION_NAME",
                                                                                    "OS_VERSION"
                                                                             };
            private static bool IsInConflictWithExistingPlaceholders(string value)
            {
                foreach (string forbiddenValue in FORBIDDEN_VALUES)
                {
                    if (value.Contains(forbiddenValue))
                    {
                        LogHelper.Trace("The UDF " + value + "contains illegal value and will not be proccessed");
                        return true;
                    }
                }

                return false;
            }

            
        }

        private class DateSourcePlaceholder : PlaceholderAndArguments
        {
            private const string DATE_PLACEHOLDER = "%Date%";
            public override string SourcePlaceholder
            {
                get { return DATE_PLACEHOLDER;}
            }

            public override uint NumberOfArguments
            {
                get { return 0; }
            }

            /// <summary>
            /// Uses the local clock, formatted with the current culture's short date pattern.
            /// </summary>
            public override string Resolve()
            {
                return DateTime.Now.ToShortDateString();
            }
        }

        private class TimeSourcePlaceholder : PlaceholderAndArguments
        {
            private const string TIME_PLACEHOLDER = "%Time%";
            public override string SourcePlaceholder
            {
                get { return TIME_PLACEHOLDER; }
            }

            public override uint NumberOfArguments
            {
                get { return 0; }
            }

            public override string Resolve()
            {
                // Uses the local clock, formatted with the current culture's short time pattern.
                return DateTime.Now.ToShortTimeString();
            }
        }

        private class OperatingSystemNameSourcePlaceholder : PlaceholderAndArguments
        {
            private const string OS_VERSION_STRING_PLACEHOLDER = "%OS_VERSION_NAME%";
            public override string SourcePlaceholder
            {
                get { return OS_VERSION_STRING_PLACEHOLDER; }
            }

            public override uint NumberOfArguments
            {
                get { return 0; }
            }

            public override string Resolve()
            {
                // Returns the name of the PlatformID value. %OS_VERSION% differs from
                // %OS_VERSION_NAME% at its closing percent sign, so the two are never recorded at
                // one position.
                return Environment.OSVersion.Platform.ToString();
            }
        }

        private class OperatingSystemVersionSourcePlaceholder : PlaceholderAndArguments
        {
            private const string OS_VERSION_PLACEHOLDER = "%OS_VERSION%";
            public override string SourcePlaceholder
            {
                get { return OS_VERSION_PLACEHOLDER; }
            }

            public override uint NumberOfArguments
            {
                get { return 0; }
            }

            public override string Resolve()
            {
                // OperatingSystem.ToString gives the platform, version number and service pack
                // text.
                return Environment.OSVersion.ToString();
            }
        }
        #endregion

        private class IntegerComparer : IComparer<int>
        {
            public int Compare(int x, int y)
            {
                // Sorts in ascending order. Keys are string indexes and never negative, so the
                // subtraction stays within int range.
                return x - y;
            }
        }
    }
}
