using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace Galsabex.Utils.CSSParser
{
    /// <summary>
    /// The rules of a stylesheet, looked up by class name.
    /// </summary>
    public class Container
    {
        List<KeyValuePair<string[], Dictionary<string, string>>> rules = new List<KeyValuePair<string[], Dictionary<string, string>>>();

        public Container(string cssText)
        {
            // Comments are dropped first, so that neither a commented-out rule nor a comment
            // before a selector is read as part of a rule.
            string css = Regex.Replace(cssText, @"/\*.*?\*/", string.Empty, RegexOptions.Singleline);
            MatchCollection matches = Util.GetMatches(css, @"(?<selectors>[^{}]+)\{(?<declarations>[^{}]*)\}");
            if (matches == null)
            {
                return;
            }

            foreach (Match match in matches)
            {
                string[] selectors = match.Groups["selectors"].Value.Split(',');
                for (int i = 0; i < selectors.Length; i++)
                {
                    selectors[i] = selectors[i].Trim();
                }

                var declarations = new Dictionary<string, string>();
                foreach (string declaration in match.Groups["declarations"].Value.Split(';'))
                {
                    int colon = declaration.IndexOf(':');
                    if (colon > 0)
                    {
                        declarations[declaration.Substring(0, colon).Trim()] = declaration.Substring(colon + 1).Trim();
                    }
                }
                rules.Add(new KeyValuePair<string[], Dictionary<string, string>>(selectors, declarations));
            }
        }

        /// <summary>
        /// The declarations of every rule with a selector for one of the space-separated names of
        /// a class attribute, a later rule overriding an earlier one. An unknown class gives an
        /// empty dictionary.
        /// </summary>
        public Dictionary<string, string> GetProperties(string className)
        {
            var names = className.Split(new[] { ' ', '\t', '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries);
            var properties = new Dictionary<string, string>();
            foreach (var rule in rules)
            {
                if (Array.Exists(rule.Key, selector => SelectsClass(selector, names)))
                {
                    foreach (var declaration in rule.Value)
                    {
                        properties[declaration.Key] = declaration.Value;
                    }
                }
            }
            return properties;
        }

        /// <summary>
        /// True for a selector ".name" or "tag.name" whose name is one of the given names.
        /// </summary>
        static bool SelectsClass(string selector, string[] names)
        {
            int dot = selector.IndexOf('.');
            if (dot < 0 || !Regex.IsMatch(selector.Substring(0, dot), @"^[A-Za-z0-9]*$"))
            {
                return false;
            }
            return Array.IndexOf(names, selector.Substring(dot + 1)) >= 0;
        }
    }
}
