/*
 * Plain data for one history row: role icon resource name, role name, content text, a url and a
 * role icon url. The optional-argument constructor replaces each omitted argument with a built-in
 * default, except the url, which stays null. The TTSData constructor always sets the icon name and
 * copies the other fields only from the role, setting and task parts that are present.
 */
using UnityEngine;

namespace PeldaRel.UI.TTS
{
    public class HistoryListItemData:Object
    {
        public string RoleIcon;
        public string RoleName;
        public string ContentText;
        public string Url;
        public string RoleUrl;

        public HistoryListItemData(string roleIcon= null, string roleName= null, string contentText=null,string url=null,string roleUrl=null) 
        {
            this.RoleIcon = roleIcon==null? "TTS-Role-Girl": roleIcon;
            this.RoleUrl = roleUrl==null? "":roleUrl;
            this.RoleName = roleName ==null? "思琪": roleName;
            this.ContentText = contentText == null ? "将一个版面塞满，相信也是每个设计师和甲方 都会经历过的心路历程了，可这样做的结果往 往也会演变成,为了填满版面的每个缝隙" : contentText;
            this.Url = url;
        }
        public HistoryListItemData(TTSData data)
        {
            RoleIcon = "TTS-Role-Girl";
            // A missing part leaves its fields null rather than taking the defaults of the other
            // constructor.
            if (data.role != null)
            {
                RoleUrl = data.role.RoleIconUrl;
                RoleName = data.role.RoleName;
            }
            if (data.setting != null)
            {
                ContentText = data.setting.text;
            }
            if(data.task != null)
            {
                Url = data.task.LocalUrl;
            }
        }
    }
}
