/*
 * Builds a condition from a semicolon-separated definition of the form type, then key with an
 * optional colon-separated argument. For the recognised type, Subject becomes the store's value
 * for the key, converted to a string.
 */
using System;
using nornedex.General.Forms;

namespace App
{
    public class ValueRule : ConditionBase
    {
        public ValueRule(string definition) : base(
            definition)
        {
            var parts = definition.Split(';');
            SetFromParts(parts);
            var keyParts = parts[1].Split(':');
            var argument = keyParts.Length > 1 ? keyParts[1] : "";
            Parse(parts[0], keyParts[0], argument);
        }

        private void Parse(string type,
            string key, string argument)
        {
            if (type == StringDecoder.DecodeString(62440))
            {
                Subject =
                    ConfiguredApplication.Instance.Store.GetValue(key).ToString();
            }
            else
            {
                // Other types set Context to Code0; the matching branch leaves Context unchanged.
                Context = ProductCode.Code0;
                return;
            }
        }
    }
}
