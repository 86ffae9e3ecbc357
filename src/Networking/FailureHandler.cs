/*
 * Shows server failure messages on an error canvas that starts hidden. Id 8 carries JSON with a
 * title, a numeric title colour and a description. Id 0 carries plain text shown under a fixed red
 * title, and other ids are ignored. The connection code also calls DisplayError directly.
 */
using Newtonsoft.Json;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

namespace Networking
{
    internal sealed class FailureHandler : MessageHandlers<Failure>
    {
        /// <summary>
        /// Its fields are filled from the JSON properties of the same names.
        /// </summary>
        private struct JSONError
        {
            public string title;
            public uint titleColor;
            public string description;
        }

        private static readonly GameObject canvas;

        public override Message.MessageID ID => Message.MessageID.FAILURE;

        /// <summary>
        /// Runs before the class is first used, so the canvas is found while it is still active and
        /// then hidden. Because GameObject.Find skips inactive objects, the title and text children
        /// can only be found after the canvas is shown again.
        /// </summary>
        static FailureHandler()
        {
            FailureHandler.canvas = GameObject.Find("ErrorCanvas");
            FailureHandler.canvas.SetActive(false);
        }

        internal static void DisplayError(string description)
        {
            canvas.SetActive(true);
            GameObject title = GameObject.Find("ErrorTitle");
            title.GetComponent<UnityEngine.UI.Text>().text = "An Error Has Occurred...";
            title.GetComponent<UnityEngine.UI.Text>().color = Color.red;
            GameObject.Find("ErrorText").GetComponent<UnityEngine.UI.Text>().text = description;
        }

        protected override void HandlePacket(Failure packet,
                GameManager manager)
        {
            if (packet.ErrorId == 8)
            {
                JSONError info;
                using (JsonReader reader =
                    new JsonTextReader(new StringReader(packet.ErrorDescription)))
                    info = new JsonSerializer().Deserialize<JSONError>(reader);

                canvas.SetActive(true);
                GameObject title = GameObject.Find("ErrorTitle");
                title.GetComponent<UnityEngine.UI.Text>().text = info.title;
                // Example: titleColor 16711680 formats as FF0000 and parses as red. If parsing
                // fails, the title keeps its current colour.
                if (ColorUtility.TryParseHtmlString("#" + info.titleColor.ToString("X6"), out Color clr))
                    title.GetComponent<UnityEngine.UI.Text>().color = clr;
                GameObject.Find("ErrorText").GetComponent<UnityEngine.UI.Text>().text = info.description;
            }
            else if (packet.ErrorId == 0)
            {
                DisplayError(packet.ErrorDescription);
            }
        }
    }
}
