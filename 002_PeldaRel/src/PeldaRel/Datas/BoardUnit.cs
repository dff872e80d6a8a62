/*
 * Base for board items that carry the UID of the board stage they belong to.
 */
using System;
using PeldaRel.Timelines;

namespace PeldaRel.Datas
{
    [Serializable]
    public class BoardUnit 
    {
        /// <summary>
        /// 板场景UID
        /// </summary>
        public string StageUID;
    }
}
