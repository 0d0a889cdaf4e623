/*
 * Holds help destinations: a contact-support string read from resources, and a mutable map from
 * help item keys to URIs. The map starts with the About key pointing at about:blank, which a later
 * help-URL event can overwrite.
 */
using System;
using System.Collections.Generic;
using RevitAccelerator.UI.Properties;

namespace RevitAccelerator.UI.Helping
{
    public static class PacHelp
    {
        public const string About = "FB629EF7-F856-4DF7-996B-4D7637A2D470";

        public static readonly string ContactSupportPage;

        public static readonly Dictionary<string, Uri> ItemLinks;

        static PacHelp()
        {
            ContactSupportPage = Resources.Help_ContactSupport;
            ItemLinks = new Dictionary<string, Uri>
            {
                { About, new Uri("about:blank") }
            };
        }
    }
}
