/*
 * Expands one template per Guid key and caches the result, so each distinct key is processed once.
 */
using System;
using System.Collections.Generic;


namespace App
{
    public class ResourceResolver : Storage.ITextTransformer
    {
        public ResourceResolver(string template)
            : base()
        {
            this.template = template;
        }

        public string Normalize(string key)
        {
            if (!this.cache.ContainsKey(key))
            {
                // The key must parse as a Guid; otherwise the Guid constructor throws before
                // anything is cached.
                FormXmlProcessor processor = new FormXmlProcessor(new Guid(key));
                this.cache.Add(key, processor.ExpandTemplate(this.template, null, null, null));
            }
            return this.cache[key];
        }

        private string template;
        private Dictionary<string, string> cache = new Dictionary<string, string>();
    }
}
