/*
 * Holds one property of a correlatable step. Its name, value and type are fixed when it is built,
 * and UpdatedValue is the only part a caller can change.
 */
using IXVEVO.LoadRunner.CorrelationSDK;

namespace IXVEVO.LoadRunner.CorrelationBackEnd
{
    public class CorrelatablePropertyImpl : ICorrelatableProperty
    {
        protected string m_Name;
        protected string m_Value;
        protected eCorrelationPropertyType m_Type;
        /// <summary>
        /// It starts as an empty string rather than null, so a property nobody has changed reads as
        /// empty.
        /// </summary>
        protected string m_UpdatedValue = "";

        public CorrelatablePropertyImpl(string name, string value, eCorrelationPropertyType type)
        {
            m_Name = name;
            m_Value = value;
            m_Type = type;
        }

        public string Name
        {
            get { return m_Name; }
        }

        public string Value
        {
            get { return m_Value; }
        }

        public eCorrelationPropertyType Type
        {
            get { return m_Type; }
        }

        public string UpdatedValue
        {
            get { return m_UpdatedValue; }
            set { m_UpdatedValue = value; }
        }
    }
}
