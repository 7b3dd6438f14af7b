namespace IXVEVO.LoadRunner.CorrelationBackEnd
{
    public class CorrelationCommentObject : StepLocatorImpl
    {
        protected string m_Comment;

        /// <summary>
        /// The comment's text; a new comment step is written as the correlation marker and this.
        /// </summary>
        public string Comment
        {
            get { return m_Comment; }
            set { m_Comment = value; }
        }
    }
}
