using System;

namespace Telsavex.ADOM.Common.Communication.CommonTypes
{
    /// <summary>
    /// Wraps a query value together with whether it is valid, cached or invalid.
    /// </summary>
    [Serializable]
// ReSharper disable InconsistentNaming
    public class QueryResult<ResultType>
// ReSharper restore InconsistentNaming
    {
        private ResultType result;
        private ResultInformation additionalInformation;
        private DateTime? cachedTime;

 
        /// <summary>
        /// The value returned by queryAdomEp
        /// </summary>
        public ResultType Result
        {
            get { return result; }
            set { result = value; }
        }

 
        /// <summary>
        ///Additional information regarding the value returned by queryAdomEp
        /// </summary>
        public ResultInformation AdditionalInformation
        {
            get { return additionalInformation; }
            set { additionalInformation = value; }
        }

 
        /// <summary>
        /// The time the value returned by queryAdomEp was cached, if AdditionalInformation is ResultInformation.Cached
        /// </summary>
        public DateTime? CachedTime
        {
            get { return cachedTime; }
            set { cachedTime = value; }
        }

        /// <summary>
        /// Init a new instance of QueryResult<ResultType>
        /// </summary>
        /// <param name="resultInformation"></param>
        /// <param name="result"></param>
        protected QueryResult(ResultInformation resultInformation, ResultType result, DateTime? cachedTime)
        {
            this.additionalInformation = resultInformation;
            this.result = result;
            this.cachedTime = cachedTime;
        }

        /// <summary>
        /// Init a new instance of QueryResult<ResultType>
        /// The AdditionalInformation will be set to ResultInformation.Valid
        /// </summary>
        /// <param name="result"></param>
        public QueryResult(ResultType result) : this(ResultInformation.Valid, result, null)
        {
        }

        /// <summary>
        /// Init a new instance of QueryResult<ResultType>
        /// The AdditionalInformation will be set to ResultInformation.Invalid
        /// </summary>
        public QueryResult()
        {
            // Result is left as default(ResultType) and CachedTime as null.
            additionalInformation = ResultInformation.Invalid;
        }

        /// <summary>
        /// Init a new instance of QueryResult<ResultType>
        /// The AdditionalInformation will be set to ResultInformation.Cached
        /// </summary>
        /// <param name="result"></param>
        public QueryResult(ResultType result, DateTime? cachedTime):this(ResultInformation.Cached, result, cachedTime)
        {
            
        }

    }
}
