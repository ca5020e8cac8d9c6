/*
 * Stand-in for the outside library Fizzler (Fizzler.Systems.HtmlAgilityPack): CSS selectors evaluated
 * over HtmlAgilityPack nodes, for the forms the gatherers use: element or *, #id, .class, [attr],
 * [attr=value], [attr='value'], [attr="value"], [attr^='value'] and their compounds, the descendant
 * and child (>) combinators and the comma. A selector it cannot read (the empty one among them)
 * throws FormatException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using HtmlAgilityPack;

namespace Fizzler.Systems.HtmlAgilityPack
{
    public static class HtmlNodeSelection
    {
        // one compound selector: its tests, and the combinator (' ' or '>') that joins it to the one before
        private class Step
        {
            public char cCombinator = ' ';
            public List<Func<HtmlNode, bool>> lstTests = new List<Func<HtmlNode, bool>>();
        }

        /// <summary>
        /// The elements below node, in document order, that match the selector.
        /// </summary>
        public static IEnumerable<HtmlNode> QuerySelectorAll(this HtmlNode node, string selector)
        {
            List<List<Step>> lstGroup = Parse(selector);
            return node.Descendants().Where(n => n.NodeType == HtmlNodeType.Element
                && lstGroup.Any(steps => Matches(n, steps, steps.Count - 1))).ToList();
        }

        private static bool Matches(HtmlNode node, List<Step> steps, int nIndex)
        {
            if (!steps[nIndex].lstTests.All(t => t(node)))
            {
                return false;
            }
            if (nIndex == 0)
            {
                return true;
            }
            for (HtmlNode parent = node.ParentNode; parent != null && parent.NodeType == HtmlNodeType.Element; parent = parent.ParentNode)
            {
                if (Matches(parent, steps, nIndex - 1))
                {
                    return true;
                }
                if (steps[nIndex].cCombinator == '>')
                {
                    break;
                }
            }
            return false;
        }

        private static string Attr(HtmlNode node, string strName)
        {
            HtmlAttribute attr = node.Attributes[strName];
            return attr == null ? null : attr.DeEntitizeValue;
        }

        private static List<List<Step>> Parse(string s)
        {
            List<List<Step>> lstGroup = new List<List<Step>>();
            List<Step> lstSteps = new List<Step>();
            char cCombinator = ' ';
            int i = 0;
            s = s ?? "";
            SkipBlanks(s, ref i);
            while (true)
            {
                Step step = ParseCompound(s, ref i);
                step.cCombinator = cCombinator;
                lstSteps.Add(step);
                bool bBlank = SkipBlanks(s, ref i);
                if (i == s.Length)
                {
                    lstGroup.Add(lstSteps);
                    return lstGroup;
                }
                if (s[i] == ',' || s[i] == '>')
                {
                    if (s[i] == ',')
                    {
                        lstGroup.Add(lstSteps);
                        lstSteps = new List<Step>();
                    }
                    cCombinator = s[i] == '>' ? '>' : ' ';
                    i++;
                    SkipBlanks(s, ref i);
                }
                else if (bBlank)
                {
                    cCombinator = ' ';
                }
                else
                {
                    // Any other character after a compound stops the parse here with a
                    // FormatException, including the sibling combinators + and ~ and
                    // pseudo-classes such as :first-child; Fizzler reads all of these.
                    throw Unreadable(s, i);
                }
            }
        }

        private static Step ParseCompound(string s, ref int i)
        {
            Step step = new Step();
            int nStart = i;
            if (i < s.Length && s[i] == '*')
            {
                i++;
            }
            else if (i < s.Length && IsNameChar(s[i]))
            {
                string strType = ReadName(s, ref i);
                step.lstTests.Add(n => string.Equals(n.Name, strType, StringComparison.OrdinalIgnoreCase));
            }
            while (i < s.Length)
            {
                if (s[i] == '#')
                {
                    i++;
                    string strId = ReadName(s, ref i);
                    step.lstTests.Add(n => Attr(n, "id") == strId);
                }
                else if (s[i] == '.')
                {
                    i++;
                    string strClass = ReadName(s, ref i);
                    step.lstTests.Add(n => (Attr(n, "class") ?? "").Split(new[] { ' ', '\t', '\r', '\n', '\f' }, StringSplitOptions.RemoveEmptyEntries).Contains(strClass));
                }
                else if (s[i] == '[')
                {
                    step.lstTests.Add(ReadAttributeTest(s, ref i));
                }
                else
                {
                    break;
                }
            }
            if (i == nStart)
            {
                throw Unreadable(s, i);
            }
            return step;
        }

        // [name], [name=value] or [name^=value], the value bare or in ' or " quotes
        private static Func<HtmlNode, bool> ReadAttributeTest(string s, ref int i)
        {
            i++;
            SkipBlanks(s, ref i);
            string strName = ReadName(s, ref i);
            SkipBlanks(s, ref i);
            Func<HtmlNode, bool> test = n => Attr(n, strName) != null;
            // Only = and ^= are read here. For [a$=b], '$' is neither, so the ']' check below
            // throws FormatException. Fizzler also evaluates $=, *=, ~= and |=.
            if (i < s.Length && (s[i] == '=' || s[i] == '^' && i + 1 < s.Length && s[i + 1] == '='))
            {
                bool bPrefix = s[i] == '^';
                i += bPrefix ? 2 : 1;
                SkipBlanks(s, ref i);
                string strValue;
                if (i < s.Length && (s[i] == '\'' || s[i] == '"'))
                {
                    int nEnd = s.IndexOf(s[i], i + 1);
                    if (nEnd < 0)
                    {
                        throw Unreadable(s, i);
                    }
                    strValue = s.Substring(i + 1, nEnd - i - 1);
                    i = nEnd + 1;
                }
                else
                {
                    strValue = ReadName(s, ref i);
                }
                SkipBlanks(s, ref i);
                test = bPrefix
                    ? (Func<HtmlNode, bool>)(n => strValue != "" && (Attr(n, strName) ?? "").StartsWith(strValue, StringComparison.Ordinal))
                    : n => Attr(n, strName) == strValue;
            }
            if (i >= s.Length || s[i] != ']')
            {
                throw Unreadable(s, i);
            }
            i++;
            return test;
        }

        private static bool IsNameChar(char c)
        {
            return char.IsLetterOrDigit(c) || c == '-' || c == '_' || c > 0x7f;
        }

        private static string ReadName(string s, ref int i)
        {
            int nStart = i;
            while (i < s.Length && IsNameChar(s[i]))
            {
                i++;
            }
            if (i == nStart)
            {
                throw Unreadable(s, i);
            }
            return s.Substring(nStart, i - nStart);
        }

        private static bool SkipBlanks(string s, ref int i)
        {
            int nStart = i;
            while (i < s.Length && char.IsWhiteSpace(s[i]))
            {
                i++;
            }
            return i > nStart;
        }

        private static FormatException Unreadable(string s, int i)
        {
            return new FormatException("Unreadable CSS selector \"" + s + "\" at position " + i + ".");
        }
    }
}
