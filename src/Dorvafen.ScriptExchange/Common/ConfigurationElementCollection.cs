namespace Dorvafen.ScriptExchange.Common
{
    using System.Configuration;

    /// <summary>
    /// A configuration collection of elements of one type, in the order that they are configured
    /// </summary>
    public class ConfigurationElementCollection<T> : ConfigurationElementCollection where T : ConfigurationElement, new()
    {
        protected override ConfigurationElement CreateNewElement()
        {
            return new T();
        }

        protected override object GetElementKey(ConfigurationElement element)
        {
            return element;
        }
    }
}
