/*
 * A step whose correlatable properties callers can read and change.
 */
using System.Collections.Generic;

namespace IXVEVO.LoadRunner.CorrelationSDK
{
    public interface ICorrelatableObject : IStepLocator
    {
        void GetPropertiesCollection(ref List<ICorrelatableProperty> properties);
    }
}
