/*
 * Holds one notification record as public properties so it can be mapped to and from JSON;
 * NotificationWindow reads its id, page address and size, and sets acknowledge before saving it.
 */
using System;

namespace PeldaRel.UI.ServiceUI
{
    [Serializable]
    public class AnimizNotificationResponse
    {
        public string id { get; set; }

        public string[] app { get; set; }

        public string htmlUrl { get; set; }

        public bool acknowledge { get; set; }

        public string pop { get; set; }

        public string frequency { get; set; }

        public long start { get; set; }

        public long expire { get; set; }

        public bool skip { get; set; }

        public int width { get; set; }

        public int height { get; set; }
    }
}
