/*
 * Response envelopes for JSON: a base with a status code and message, a paged form that adds a
 * total count and a read-only item list, and a generic form that adds a typed payload under the
 * key "data". Both derived types inherit the two status fields, so each envelope serializes them
 * alongside its own members. The generic form requires a class with a parameterless constructor as
 * its payload type.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace RenbeNor.Domain
{
    public class BaseDataResponse
    {
        /// <summary>
        /// These are public fields, not properties, and Newtonsoft serializes them under the
        /// attribute names statusCode and statusMessage.
        /// </summary>
        [JsonProperty("statusCode")] public string StatusCode;
        [JsonProperty("statusMessage")] public string StatusMessage;

        /// <summary>
        /// In the message-only form, the status code is always set to the fixed value E00001.
        /// Callers who need any other code must use the two-argument constructor.
        /// </summary>
        public BaseDataResponse(string message)
        {
            this.StatusMessage = message;
            this.StatusCode = "E00001";
        }

        public BaseDataResponse(string statusCode, string message)
        {
            this.StatusMessage = message;
            this.StatusCode = statusCode;
        }

        public BaseDataResponse()
        {
        }
    }

    public class PageResponse<T> : BaseDataResponse where T : class
    {
        /// <summary>
        /// Only the count and items are set here, because the implicit base call leaves StatusCode
        /// and StatusMessage null.
        /// </summary>
        public PageResponse(long totalCount, IReadOnlyList<T> list)
        {
            this.TotalCount = totalCount;
            this.Items = list;
        }

        public PageResponse()
        {
        }

        /// <summary>
        /// 总数
        /// </summary>
        public long TotalCount { get; set; }

        /// <summary>
        /// 数据集
        /// </summary>
        public IReadOnlyList<T> Items { get; set; }


    }

    public class BaseDataResponse<T>:BaseDataResponse where T:class,new()
    {
        [JsonProperty("data")] 
        public T Data { get; set; }

        public BaseDataResponse()
        {
        }

        /// <summary>
        /// The base constructor already stores the message and the fixed code E00001, so after this
        /// body runs the message is the same value and the code stays E00001.
        /// </summary>
        public BaseDataResponse(string messgae) : base(messgae)
        {
            this.StatusMessage = messgae;
        }

        public BaseDataResponse(string statusCode, string statusMessage, T data) : base(statusCode, statusMessage)
        {
            this.StatusCode = statusCode;
            this.StatusMessage = statusMessage;
            this.Data = data;
        }
    }
}
