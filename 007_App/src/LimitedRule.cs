/*
 * Builds a condition from a semicolon-separated definition of the form type, then key with an
 * optional colon-separated argument. For the recognised type, Subject becomes the value of the
 * setting named by the key for this owner.
 */
using System;
using nornedex.General.Forms;

namespace App
{
    public class LimitedRule : ConditionBase
    {
        private int _ownerId;

        public LimitedRule(string definition,
            int ownerId) : base(definition)
        {
            // The owner id must be stored before Parse runs, because the setting lookup there
            // reads it.
            _ownerId = ownerId;
            var parts = definition.Split(';');
            SetFromParts(parts);
            var keyParts = parts[1].Split(':');
            var argument = keyParts.Length > 1 ? keyParts[1] : "";
            Parse(parts[0], keyParts[0], argument);
        }

        private void Parse(string type,
            string key, string argument)
        {
            if (type == StringDecoder.DecodeString(62352))
            {
                Context = ProductCode.Code9;
                Subject =
                    ConfiguredApplication.Instance.Store.GetSettingValue(
                        _ownerId, key);
            }
            else
            {
                // Other types set Context to Code0 and skip the lookup.
                Context = ProductCode.Code0;
                return;
            }
        }
    }
}
