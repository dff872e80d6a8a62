/*
 * Describes the shape of an update-check reply: a code and message wrapper whose data part holds a
 * version number, file and description addresses, a size and a force-update flag.
 */
using System;

namespace PeldaRel.UI.ServiceUI
{
    [Serializable]
    public class CheckUpdateResponse
    {
        public string code { get; set; }

        public string msg { get; set; }

        public CheckUpdateResponseData data { get; set; }
    }

    [Serializable]
    public class CheckUpdateResponseData
    {
        public string CurrentVersionNumber { get; set; }

        public string FileURL { get; set; }

        public int Size { get; set; }

        public string DescriptionURL { get; set; }

        public bool IsForceUpdate { get; set; }
    }
}
