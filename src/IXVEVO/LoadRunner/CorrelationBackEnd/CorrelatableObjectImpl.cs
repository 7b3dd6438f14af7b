using System.Collections.Generic;
using IXVEVO.LoadRunner.CorrelationSDK;

namespace IXVEVO.LoadRunner.CorrelationBackEnd
{
    public class CorrelatableObjectImpl : StepLocatorImpl, ICorrelatableObject
    {
        protected List<ICorrelatableProperty> m_Properties = new List<ICorrelatableProperty>();

        public void AddPropertyToCollection(string name, string value, eCorrelationPropertyType type)
        {
            m_Properties.Add(new CorrelatablePropertyImpl(name, value, type));
        }

        /// <summary>
        /// Hands out the step's own properties in the order they were added, so a caller that sets
        /// their UpdatedValue changes them here too.
        /// </summary>
        public void GetPropertiesCollection(ref List<ICorrelatableProperty> properties)
        {
            properties = new List<ICorrelatableProperty>(m_Properties);
        }
    }
}
