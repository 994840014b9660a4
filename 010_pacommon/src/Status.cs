/*
 * Carries an operation outcome as a Result string, normally SUCCESS or FAILURE, plus a comment.
 */
namespace pa.common {
    using System;

    public class Status {

        public const string SUCCESS = "SUCCESS";

        public const string FAILURE = "FAILURE";

        public string Comment {
            get;
            set;
        }

        public string Result {
            get;
            set;
        }

        public override string ToString() {
            return string.Format("Result : {0}; Comment : {1}; Timestamp : {2}", Result, Comment, Timestamp);
        }

        /// <summary>
        /// Defaults to local time at construction, so an unset Timestamp records when the object
        /// was created.
        /// </summary>
        public DateTime Timestamp { get; set; } = System.DateTime.Now;
    }
}
