/*
 * Builds a condition from a semicolon-separated definition: the first part picks the rule type,
 * and the second holds a key with an optional colon-separated argument. For the one recognised
 * type, the key is resolved to text from the given cache item's document and position.
 */
using System;
using Storage;

namespace App
{
    public class ConfiguredRule : ConditionBase
    {
        public ConfiguredRule(string definition,
            CacheItem item) : base(definition)
        {
            var parts = definition.Split(';');
            SetFromParts(parts);
            // The definition needs a second semicolon part, or indexing parts[1] throws.
            var keyParts = parts[1].Split(':');
            var argument = keyParts.Length > 1 ? keyParts[1] : "";
            Parse(parts[0], keyParts[0], argument,
                item);
        }

        private void Parse(string type,
            string key, string argument,
            CacheItem item)
        {
            if (type == StringDecoder.DecodeString(62467))
            {
                Context = ProductCode.Code6;
                Subject = PageCache.ResolveText(
                    key, item.Document, item.Index);
            }
            else
            {
                // Any other type sets Context to Code0, and Subject is not set here.
                Context = ProductCode.Code0;
                return;
            }
        }
    }
}
