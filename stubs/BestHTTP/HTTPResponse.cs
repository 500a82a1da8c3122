// Stand-in for BestHTTP's HTTPResponse: status and body of an answered request.
using System.Text;
using UnityEngine;

namespace BestHTTP
{
    public class HTTPResponse
    {
        public HTTPResponse(int statusCode, string message, byte[] data)
        {
            StatusCode = statusCode;
            Message = message;
            Data = data;
        }

        public int StatusCode { get; }

        public string Message { get; }

        public byte[] Data { get; }

        public bool IsSuccess
        {
            get { return (StatusCode >= 200 && StatusCode < 300) || StatusCode == 304; }
        }

        public string DataAsText
        {
            get { return Encoding.UTF8.GetString(Data); }
        }

        // Images are engine art: the texture is a blank one.
        public Texture2D DataAsTexture2D
        {
            get { return new Texture2D(0, 0); }
        }
    }
}
