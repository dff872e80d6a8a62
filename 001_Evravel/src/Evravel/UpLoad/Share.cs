/*
 * Uploads a file in three calls. GetPolicy asks the service for an upload policy that describes
 * the file by name, size, MD5 and action. Upload.UPLOAD_REST then posts the file, with the
 * policy's fields, as multipart form data to the host that the policy reply names.
 * Upload.GET_STATUS queries the task's progress. Both service calls build a key-value string with
 * KeyChain, strip its trailing '&', and pass it with the timestamp and token to
 * EvravelTTSUtil.PrepareRequest before adding a JSON body. The remaining classes are plain shapes
 * that the JSON replies are read into.
 */
using System;
using System.IO;
using Evravel.TTS.Data;
using Evravel.TTS.Data.Response;
using RestSharp;
using Evravel.Utils;

namespace Evravel.UpLoad
{
    /// <summary>
    /// These are the action names a ReuqestConfig can carry; PPT_TO_JSON_IMG is the constructor's
    /// default.
    /// </summary>
    public class TASK_ACTIONS
    {
        public const string PPT_TO_JSON = "ppt2json";
        public const string JSON_TO_PPT = "json2ppt";
        public const string PPT_TO_IMAGE = "ppt2image";
        public const string PPT_TO_JSON_IMG = "ppt2json-img";
    }

    public class GetPolicy
    {

        /// <summary>
        /// Its public fields are what GET_POLICY sends, both in the signed key-value string and in
        /// the JSON body.
        /// </summary>
        public class ReuqestConfig
        {

            public string action;
            public string name;
            public int size;
            public string md5;
            public string apiVersion = "2";
            public string referer = "app:/Main.swf";
            /// <summary>
            /// Computing the MD5 reads the whole file, and a missing file throws here.
            /// </summary>
            public ReuqestConfig(string file, string action = TASK_ACTIONS.PPT_TO_JSON_IMG)
            {
                this.action = action;
                FileInfo f = new FileInfo(file);
                this.name = f.Name;
                // The cast to int overflows for files of 2 GB or more.
                this.size = (int)f.Length;
                this.md5 = Md5Util.ComputeFromFile(file);
            }
        }

        /// <summary>
        /// Sends the same request as GET_POLICY and reads the reply text into GetPolicyResponse.
        /// There is no try/catch here, unlike GET_STATUS_RESPONSE, so anything ToObject throws
        /// reaches the caller.
        /// </summary>
        public static GetPolicyResponse GET_POLICY_RESPONSE(GetPolicy.ReuqestConfig conf, string ts, string token)
        {
            var response = GET_POLICY(conf, ts, token);
            return response.ToObject<GetPolicyResponse>();
        }

        public static string GET_POLICY(GetPolicy.ReuqestConfig conf, string ts, string token)
        {
            var client = new RestClient("https://task.animation-service.example/api/upload/policy");
            var request = new RestRequest();

            string requestBody ="";


            // The order of these entries fixes the order of the signed string. For example, it
            // gives
            // "action=ppt2json-img&name=a.pptx&size=1024&md5=…&apiVersion=2&referer=app:/Main.swf&"
            // before the trim.
            requestBody = new KeyChain
            {
                {"action",          conf.action},
                {"name",            conf.name },
                {"size",            conf.size },
                {"md5",             conf.md5  },
                {"apiVersion",      conf.apiVersion  },
                {"referer",      conf.referer  }

            }.ToString();
            // Drops the trailing '&' that KeyChain's string ends with; the trimmed string is what
            // PrepareRequest gets.
            requestBody = requestBody.Substring(0, requestBody.Length - 1); //remove last '&'



            EvravelTTSUtil.PrepareRequest(request, ts, token, requestBody);
            // The JSON body comes from the whole config object, while the signing input is the
            // key-value string above.
            request.AddBody(conf.ToJson(), "application/json");
            request.Method = Method.Post;
            // Only the response Content is returned, so the HTTP status and any transport error
            // are not passed on to callers.
            var response = client.Post(request);
            return response.Content;
        }
    }


    public class OSSUploadResponseQueueData
    {
        public int total ;
        public int pos ;
        public OSSUploadResponseQueueData()
        {
        }
    }

    public class OSSUploadResponseProfileData
    {
        public OSSUploadResponseProfileData()
        {
        }
    }

    /// <summary>
    /// This is the reply body of the progress query. Profile and queue start as empty objects, so a
    /// freshly constructed instance never has them null.
    /// </summary>
    public class OSSUploadResponseData
    {
        public string taskID ;
        public string status ;
        public float progress;
        public string url ;
        public OSSUploadResponseProfileData profile;
        public OSSUploadResponseQueueData queue;
        public string errMsg ;

        public OSSUploadResponseData()
        {
            this.profile = new OSSUploadResponseProfileData();
            this.queue = new OSSUploadResponseQueueData();
        }
    }

    public class OSSUploadResponse : EvravelResponse<OSSUploadResponseData>
    {
        public OSSUploadResponse()
        {
        }
    }

    /// <summary>
    /// These are the upload form fields returned by the policy call. UPLOAD_REST sends each one as
    /// a form parameter with the same name.
    /// </summary>
    public class Policy
    {
        public string key;
        public string policy;
        public string OSSAccessKeyId;
        public string success_action_status;
        public string callback;
        public string signature;
        

        public Policy()
        {
        }
    }

    public class PolicyResponseData
    {
        public string status;
        public string uploadId;
        public string host;
        public Policy policy;
        public string taskId;

        /// <summary>
        /// Status wraps the status field, so both names read and write the same value.
        /// </summary>
        public string Status { get => this.status; set => this.status = value; }

        public PolicyResponseData()
        {
        }
    }

    public class GetPolicyResponse : EvravelResponse<PolicyResponseData>
    {
        public GetPolicyResponse()
        {

        }
    }


    public class Upload
    {
        /// <summary>
        /// Copies the six form fields of a Policy. The constructor dereferences policy1, so it
        /// needs a non-null Policy.
        /// </summary>
        public class UploadConfig
        {
            public string key;
            public string policy;
            public string OSSAccessKeyId;
            public string success_action_status;
            public string callback;
            public string signature;
            
            public UploadConfig(Policy policy1)
            {
                this.key = policy1.key;
                this.policy = policy1.policy;
                this.OSSAccessKeyId = policy1.OSSAccessKeyId;
                this.success_action_status = policy1.success_action_status;
                this.callback = policy1.callback;
                this.signature = policy1.signature;
            }
        }

        /// <summary>
        /// This method always returns an object. Callers check msg and code to tell a parse failure
        /// apart from a real reply.
        /// </summary>
        public static OSSUploadResponse GET_STATUS_RESPONSE(string taskID, string ts, string token)
        {
            var response = GET_STATUS(taskID, ts, token);
            try
            {
                return response.ToObject<OSSUploadResponse>();
            }
            catch(Exception e)
            {
                // On a parse failure the raw response text is put in code and the exception
                // message in msg.
                return new OSSUploadResponse()
                {
                    msg = e.Message,
                    code = response
                };
            }
        }

        public static  string GET_STATUS(string taskId, string ts, string token)
        {
            var client = new RestClient("https://task.animation-service.example/api/task/progress");
            var request = new RestRequest();


            // The single field yields "taskId=<id>&" before the trim. The same taskId is also sent
            // in the anonymous JSON body.
            string requestBody = new KeyChain
            {
                {"taskId",  taskId},
            }.ToString();
            // Same trailing '&' trim as in GET_POLICY, so the signed string matches the sent
            // fields.
            requestBody = requestBody.Substring(0, requestBody.Length - 1); //remove last '&'

            EvravelTTSUtil.PrepareRequest(request, ts, token, requestBody);



            request.AddBody(new
            {
                taskId = taskId
            }.ToJson(), "application/json");


            request.Method = Method.Post;
            var response = client.Post(request);

            return response.Content;
        }

        public static string UPLOAD_REST(string filename, PolicyResponseData policyResponse)
        {
            // The upload goes to the host named in the policy reply, not to a fixed URL.
            string targetUrl = policyResponse.host;
            Console.WriteLine("上传内容到:" + targetUrl);
            var client = new RestClient();
            var request = new RestRequest(targetUrl, Method.Post);
            request.AlwaysMultipartFormData = true;
            // A hand-set multipart Content-Type header, used together with
            // AlwaysMultipartFormData.
            request.AddHeader("Content-Type", "multipart/form-data");
            // Each policy field becomes an encoded form parameter, in the order added;
            // policyResponse.policy must be non-null.
            request.AddParameter("key", policyResponse.policy.key, true);
            request.AddParameter("policy", policyResponse.policy.policy, true);
            request.AddParameter("OSSAccessKeyId", policyResponse.policy.OSSAccessKeyId, true);
            request.AddParameter("success_action_status", policyResponse.policy.success_action_status, true);
            request.AddParameter("callback", policyResponse.policy.callback, true);
            request.AddParameter("signature", policyResponse.policy.signature, true);


            Console.WriteLine("Key: " + policyResponse.policy.key);
            Console.WriteLine("Policy: " + policyResponse.policy.policy.Length);
            Console.WriteLine("OSSAccessKeyId: " + policyResponse.policy.OSSAccessKeyId);
            Console.WriteLine("success_action_status: " + policyResponse.policy.success_action_status);
            // Throws if callback is null, but signature below is allowed to be null.
            Console.WriteLine("callback: " + policyResponse.policy.callback.Length);
            Console.WriteLine("signature: " + policyResponse.policy.signature?.Length);



            // The whole file is read into memory and attached, after the policy fields, as the
            // form part "file" under its bare file name.
            byte[] data = System.IO.File.ReadAllBytes(filename);
            string filenameOnly = Path.GetFileName(filename);
            request.AddFile("file", data, filenameOnly, null);


            // Execute hands back a response instead of throwing on HTTP errors, so failures show
            // up as a status code and ErrorMessage.
            RestResponse response = client.Execute(request);
            Console.WriteLine("Response Status: "+ response?.StatusCode);

            // Only status 200 counts as success; other 2xx codes also return failure text.
            if (response.StatusCode == System.Net.HttpStatusCode.OK)
            {
                return response.Content;
            }
            else
            {
                // Callers get a string either way. A failure is marked only by this prefix text,
                // followed by the status description and error message.
                return "文件上传失败: " + response.StatusDescription+" , "+response.ErrorMessage;
            }
        }

    }
}
