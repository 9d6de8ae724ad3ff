/*
 * Holds a session-success result: Adid, Message, Timestamp and an optional JsonResponse
 * dictionary, built empty, from a string map or from a JSON string. Both filling constructors read
 * the three strings through AdjustUtils and fill JsonResponse through
 * AdjustUtils.WriteJsonResponseDictionary only when a JSON object is found; otherwise JsonResponse
 * stays null. BuildJsonResponseFromString replaces the dictionary later, and GetJsonResponse
 * passes it to AdjustUtils.GetJsonResponseCompact.
 */
using System.Collections.Generic;

namespace com.adjust.sdk {
    public class AdjustSessionSuccess {
        public string Adid { get; set; }
        public string Message { get; set; }
        public string Timestamp { get; set; }
        public Dictionary<string, object> JsonResponse { get; set; }

        /// <summary>
        /// Leaves every property null; callers can fill them through the public setters.
        /// </summary>
        public AdjustSessionSuccess() {}

        public AdjustSessionSuccess(Dictionary<string, string> sessionSuccessDataMap) {
            // A null map leaves all four properties null instead of throwing.
            if (sessionSuccessDataMap == null) {
                return;
            }
            this.Adid = AdjustUtils.TryGetValue(sessionSuccessDataMap, AdjustUtils.KeyAdid);
            this.Message = AdjustUtils.TryGetValue(sessionSuccessDataMap, AdjustUtils.KeyMessage);
            this.Timestamp = AdjustUtils.TryGetValue(sessionSuccessDataMap, AdjustUtils.KeyTimestamp);
            
            // The map holds the response as a string value, so it must be parsed before it can be
            // copied.
            SimpleJSON.JSONNode jsonResponseNode = SimpleJSON.JSON.Parse(
                AdjustUtils.TryGetValue(sessionSuccessDataMap,
                                        AdjustUtils.KeyJsonResponse));
            
            // JsonResponse is created only when parsing yields a node whose AsObject view is
            // non-null, so otherwise it stays null.
            if (jsonResponseNode != null 
                && jsonResponseNode.AsObject != null) 
            {
                this.JsonResponse = new Dictionary<string, object>();
                AdjustUtils.WriteJsonResponseDictionary(jsonResponseNode.AsObject, this.JsonResponse);
            }
        }
        
        public AdjustSessionSuccess(string jsonString) {
            SimpleJSON.JSONNode jsonNode = SimpleJSON.JSON.Parse(jsonString);
            // If parsing yields null, every property stays null.
            if (jsonNode == null) {
                return;
            }

            this.Adid = AdjustUtils.GetJsonString(jsonNode, AdjustUtils.KeyAdid);
            this.Message = AdjustUtils.GetJsonString(jsonNode, AdjustUtils.KeyMessage);
            this.Timestamp = AdjustUtils.GetJsonString(jsonNode, AdjustUtils.KeyTimestamp);

            SimpleJSON.JSONNode jsonResponseNode = jsonNode[AdjustUtils.KeyJsonResponse];

            // Unlike the map constructor, the response here is already a nested node, so no second
            // parse is needed.
            if (jsonResponseNode == null || jsonResponseNode.AsObject == null) {
                return;
            }

            this.JsonResponse = new Dictionary<string, object>();
            AdjustUtils.WriteJsonResponseDictionary(jsonResponseNode.AsObject, this.JsonResponse);
        }

        public void BuildJsonResponseFromString(string jsonResponseString) {
            SimpleJSON.JSONNode jsonResponseNode = SimpleJSON.JSON.Parse(jsonResponseString);
            if (jsonResponseNode == null) {
                return;
            }

            // Any earlier JsonResponse is replaced by a new dictionary, not merged into it.
            this.JsonResponse = new Dictionary<string, object>();
            AdjustUtils.WriteJsonResponseDictionary(jsonResponseNode.AsObject, this.JsonResponse);
        }

        public string GetJsonResponse() {
            return AdjustUtils.GetJsonResponseCompact(JsonResponse);
        }
    }
}
