/*
 * Holds lookup tables that turn a result message into the text a dialog shows.
 */
using System.Collections.Generic;

//File used to process responses from dialogs, for compatibility ideally
internal static class DialogResultConversions {
    /// <summary>
    /// Keys are incoming result messages; an empty message maps to the success text, and
    /// QuickDialog shows any unlisted message unchanged.
    /// </summary>
    internal static Dictionary<string, string> OldBlacksmithConversion = new Dictionary<string, string> {
        { "Insufficient Funds",  "Come back when you have 10 <sprite=6> for me!" },
        { "No Polishable Items", "You have no ancient gear for me to polish. Find some and come back." },        
        { string.Empty,           "I've polished your gear for you. Come again soon with more!" }
    };
}
