/*
 * The kind of a correlatable property's value: plain text, URL or XML.
 */
namespace IXVEVO.LoadRunner.CorrelationSDK
{
    public enum eCorrelationPropertyType
    {
        eCPT_String,
        eCPT_URL,
        eCPT_XML
    }
}
