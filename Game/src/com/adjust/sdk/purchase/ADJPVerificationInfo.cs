/*
 * Holds the result of a purchase verification, filled by parsing a JSON string into a message, a
 * status code and a verification state.
 */
namespace com.adjust.sdk.purchase
{
    public class ADJPVerificationInfo
    {
        public ADJPVerificationInfo()
        {
        }

        public ADJPVerificationInfo(string jsonString)
        {
            JSONNode node = JSON.Parse(jsonString);
            // When parsing yields no node, the properties keep their defaults: StatusCode is 0,
            // and Message and VerificationState are null.
            if (node != null)
            {
                string message = ADJPUtils.GetJsonString(node, ADJPUtils.KeyMessage);
                // int.Parse throws if the status code text is not an integer.
                int num = int.Parse(ADJPUtils.GetJsonString(node, ADJPUtils.KeyStatusCode));
                ADJPVerificationState? state = ADJPUtils.StringToVerificationState(ADJPUtils.GetJsonString(node, ADJPUtils.KeyVerificationState));
                this.Message = message;
                this.StatusCode = num;
                this.VerificationState = state;
            }
        }

        public int StatusCode { get; set; }

        public string Message { get; set; }

        public ADJPVerificationState? VerificationState { get; set; }
    }
}
