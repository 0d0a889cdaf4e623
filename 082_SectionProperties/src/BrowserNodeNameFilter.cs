using System;
using System.Collections.Generic;
using System.Linq;

namespace SectionProperties
{
    /// <summary>
    /// This class produces a filter that filters browser nodes according to their names.
    /// Every name that contains the entered filter expression is passed the filter.
    /// </summary>
    public class BrowserNodeNameFilter : IBrowerNodeFilter
    {
        private string keyword;
        /// <summary>
        /// Nodes that matched the current keyword. The set is cleared on Update so a new keyword is
        /// matched fresh.
        /// </summary>
        private HashSet<BrowserNode> passedNodes = new HashSet<BrowserNode>();

        public BrowserNodeNameFilter(string keyword)
        {
            this.keyword = keyword;
        }

        public bool PassesFilter(BrowserNode node)
        {

            // An empty keyword passes every node without recording it, so HasNodePassed stays
            // false.
            if (String.IsNullOrEmpty(keyword)
                || passedNodes.Contains(node))
            {
                return true;
            }

            // Case-insensitive substring match: keyword "ang" passes a name containing "Ang".
            if (node.Name.ToLower().Contains(keyword.ToLower()))
            {
                passedNodes.Add(node);
                return true;
            }


            return false;
        }

        public void Update(string newKeyword)
        {
            this.keyword = newKeyword;
            passedNodes.Clear();
        }

        public String Keyword
        {
            get
            {
                return this.keyword;
            }
        }

        public bool HasNodePassed
        {
            get { return this.passedNodes.Count > 0; }
        }


        
    }
}
