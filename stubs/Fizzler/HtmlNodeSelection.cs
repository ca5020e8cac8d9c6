/*
 * Stand-in for the outside library Fizzler (Fizzler.Systems.HtmlAgilityPack): CSS selectors evaluated
 * over HtmlAgilityPack nodes.
 */
using System;
using System.Collections.Generic;
using HtmlAgilityPack;

namespace Fizzler.Systems.HtmlAgilityPack
{
    public static class HtmlNodeSelection
    {
        public static IEnumerable<HtmlNode> QuerySelectorAll(this HtmlNode node, string selector)
        {
            throw new FormatException("Selector engine not written yet: " + selector);
        }
    }
}
