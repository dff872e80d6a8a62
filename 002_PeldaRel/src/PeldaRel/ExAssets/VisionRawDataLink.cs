/*
 * Stands for a raw file through its md5 and original file name. Its only dependency is the
 * original file name. Reading, writing and flushing leave the stream and cache untouched, and
 * reading MarkAsDirty throws NotSupportedException.
 */
using System;
using System.Collections.Generic;
using Vision.MovieDirector;
using PeldaRel.Common;
using PMBool = System.Collections.Generic.KeyValuePair<string, bool>;

namespace PeldaRel.ExAssets
{
    class VisionRawDataLink : VisionFile
    {
        public string md5;
        public string originFileName;
        public override bool MarkAsDirty => throw new NotSupportedException();
        public override void CopyThisTo(System.IO.Stream s)
        {
            
        }

        public override List<string> ListDependence()
        {
            return new List<string>() { originFileName };
        }

        public override void ReadFrom(System.IO.Stream s)
        {

        }

        public override void Flush(WorkCache.SaveWorkCacheAsync saveWorkCacheAsync = null)
        {

        }
    }
}
