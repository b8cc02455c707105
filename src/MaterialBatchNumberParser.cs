/*
 * Turns an HTML print report into a lazily produced sequence of print jobs. Parse loads the HTML,
 * replaces each br with a line-break text node, then walks only the document's top-level nodes. A
 * "Printing start" line opens a new job and releases the previous one, and later lines fill in
 * that job's end time, tray ID, printing mode and tanks. Each Is...Node helper tests one node and,
 * on a match, writes its value through a ref argument. The table helper passes each cell's lines
 * to ParseTankTableCellContents.
 */
using HtmlAgilityPack;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace TelmeRix.MaterialBatchNumber
{
    public class MaterialBatchNumberParser : IMaterialBatchNumberParser
    {
        /// <summary>
        /// Unanchored, so the timestamp may sit anywhere in a node's text; the format is
        /// day/month/two-digit year, then 24-hour time.
        /// </summary>
        static readonly Regex RxPrintingStartNode =
            new Regex(@"Printing start: (?<dd>\d\d)/(?<MM>\d\d)/(?<yy>\d\d) (?<HH>\d\d):(?<mm>\d\d):(?<ss>\d\d)");

        static readonly Regex RxPrintingEndNode =
            new Regex(@"Printing end: (?<dd>\d\d)/(?<MM>\d\d)/(?<yy>\d\d) (?<HH>\d\d):(?<mm>\d\d):(?<ss>\d\d)");

        /// <summary>
        /// A space must come before "Tray ID:", and because '.' does not match a newline, the
        /// capture stops at the end of that line.
        /// </summary>
        static readonly Regex RxTrayIdNode = new Regex(@" Tray ID: (?<trayId>.*)");
        static readonly Regex RxPrintingModeNode = new Regex(@" Printing mode: (?<printingMode>.*)");

        /// <summary>
        /// For "Batch#1: MTL123 TagID: 456", mtl is "MTL123" and tagId is "456". Both groups are
        /// optional, so a bare "Batch#2:" still matches.
        /// </summary>
        static readonly Regex BatchPattern =
            new Regex(@"Batch#\d*: *(?<mtl>MTL\d*)?(?<tag> TagID: (?<tagId>\d*))?");

        /// <summary>
        /// Without this step, lines separated only by br would merge in InnerText, and the CR/LF
        /// split of table cells and the end-of-line stop of the tray and mode patterns would see
        /// one long line.
        /// </summary>
        static void ProcessHtmlLineBreaks(HtmlAgilityPack.HtmlDocument html)
        {
            // HtmlAgilityPack's SelectNodes returns null rather than an empty collection when
            // nothing matches.
            if (html.DocumentNode.SelectNodes("//br") == null)
            {
                return;
            }

            foreach (HtmlNode br in html.DocumentNode.SelectNodes("//br"))
            {
                br.ParentNode.ReplaceChild(html.CreateTextNode(br.InnerText + "\r\n"), br);
            }
        }

        /// <summary>
        /// Runs as an iterator, so nothing is parsed until enumeration. Table exceptions surface
        /// during enumeration, and enumerating again parses afresh and builds new job objects.
        /// </summary>
        public IEnumerable<IMaterialBatchNumberJob> Parse(String html)
        {
            var htmlDoc = new HtmlAgilityPack.HtmlDocument();
            htmlDoc.OptionFixNestedTags = true;
            htmlDoc.LoadHtml(html);

            ProcessHtmlLineBreaks(htmlDoc);

            Internals.MaterialBatchNumberJob job = null;
            // These three act as reusable out slots for the helpers. A failed match leaves them
            // unchanged, which is why each value is read only after its helper returns true.
            var printingTime = DateTime.MinValue;
            String text = null;
            IReadOnlyList<IMaterialBatchNumberTank> tanks = null;

            // Only direct children of the document are tested, and nodes before the first start
            // line are skipped entirely.
            foreach (HtmlNode node in htmlDoc.DocumentNode.ChildNodes)
            {
                // The start test runs first, so a node whose text also holds an end time or tray
                // line is treated only as a new job.
                if (IsPrintingStartNode(node, ref printingTime))
                {
                    if (job != null)
                    {
                        // A job is complete only once the next start line appears, so it is handed
                        // out at that point.
                        yield return job;
                    }

                    job = new Internals.MaterialBatchNumberJob()
                    {
                        PrintingStart = printingTime,
                    };
                }
                else if (job != null)
                {
                    // If a field's line appears twice within one job, the later match overwrites
                    // the earlier.
                    if (IsPrintingEndNode(node, ref printingTime))
                    {
                        job.PrintingEnd = printingTime;
                    }
                    else if (IsTrayIdNode(node, ref text))
                    {
                        job.TrayId = text;
                    }
                    else if (IsPrintingModeNode(node, ref text))
                    {
                        job.PrintingMode = text;
                    }
                    else if (IsMaterialsTableNode(node, ref tanks))
                    {
                        job.Tanks = tanks;
                    }
                }
            }

            // The last job has no following start line, so it is released here.
            if (job != null)
            {
                yield return job;
            }
        }

        static private bool IsPrintingStartNode(HtmlNode node, ref DateTime printingStart)
        {         
            var m = RxPrintingStartNode.Match(node.InnerText);
            if (!m.Success)
            {
                return false;
            }

            // For "05/03/21 14:07:09", yy 21 becomes 2021, giving 5 March 2021 14:07:09. An
            // impossible value such as month 13 makes the DateTime constructor throw
            // ArgumentOutOfRangeException.
            printingStart = new DateTime(
                Int32.Parse(m.Groups["yy"].Value) + 2000,
                Int32.Parse(m.Groups["MM"].Value),
                Int32.Parse(m.Groups["dd"].Value),
                Int32.Parse(m.Groups["HH"].Value),
                Int32.Parse(m.Groups["mm"].Value),
                Int32.Parse(m.Groups["ss"].Value));
            return true;
        }

        static private bool IsPrintingEndNode(HtmlNode node, ref DateTime printingEnd)
        { 
            var m = RxPrintingEndNode.Match(node.InnerText);
            if (!m.Success)
            {
                return false;
            }

            printingEnd = new DateTime(
                Int32.Parse(m.Groups["yy"].Value) + 2000,
                Int32.Parse(m.Groups["MM"].Value),
                Int32.Parse(m.Groups["dd"].Value),
                Int32.Parse(m.Groups["HH"].Value),
                Int32.Parse(m.Groups["mm"].Value),
                Int32.Parse(m.Groups["ss"].Value));
            return true;
        }

        static private bool IsTrayIdNode(HtmlNode node, ref String trayId)
        { 
            var m = RxTrayIdNode.Match(node.InnerText);
            if (!m.Success)
            {
                return false;
            }

            // Trimming drops the trailing CR left by the br conversion, along with any surrounding
            // spaces.
            trayId = m.Groups["trayId"].Value.Trim();
            return true;
        }

        static private bool IsPrintingModeNode(HtmlNode node, ref String printingMode)
        {         
            var m = RxPrintingModeNode.Match(node.InnerText);
            if (!m.Success)
            {
                return false;
            }

            printingMode = m.Groups["printingMode"].Value.Trim();
            return true;
        }

        static private bool IsMaterialsTableNode(HtmlNode node, ref IReadOnlyList<IMaterialBatchNumberTank> tanks)
        {
            // Returning false here leaves tanks untouched, so a later branch cannot pick up a
            // stale list.
            if (node.Name != "table")
            {
                return false;
            }

            // Only tr elements that are direct children of the table count, and any other row
            // count aborts the whole enumeration.
            var rows = node.ChildNodes.Where(x => x.Name == "tr").ToArray();
            if (rows.Length != 2)
            {
                throw new MaterialBatchNumberParseException(
                    $"Unexpected number of rows in the Tanks table: {rows.Length}, expected 2.");
            }

            var headers = rows[0].ChildNodes.Where(x => x.Name == "th").ToArray();
            var cells = rows[1].ChildNodes.Where(x => x.Name == "td").ToArray();

            // Each column pairs one th header with one td cell, so the counts must agree.
            if (headers.Length != cells.Length)
            {
                throw new MaterialBatchNumberParseException(
                    $"Number of headers ({headers.Length}) does not match " +
                    $"the number of data cells ({cells.Length}).");
            }

            var tanksList = new List<IMaterialBatchNumberTank>();

            for (int i = 0; i < headers.Length; ++i)
            {
                var tank = new Internals.MaterialBatchNumberTank()
                {
                    Name = headers[i].InnerText.Trim(),
                };
                // For a cell text of "Resin\r\nBatch#1: MTL5\r\n", the split yields "Resin", "",
                // "Batch#1: MTL5", "", and the empty pieces are dropped.
                ParseTankTableCellContents(cells[i].InnerText.Split('\n', '\r').Select(x => x.Trim())
                    .Where(x => !String.IsNullOrEmpty(x)).ToArray(), tank);
                tanksList.Add(tank);
            }

            tanks = tanksList.AsReadOnly();
            return true;
        }

        static private void ParseTankTableCellContents(IReadOnlyList<String> contentLines,
            Internals.MaterialBatchNumberTank tank)
        {
            // An empty cell leaves both MaterialName and Batches null on the tank.
            if (contentLines.Count == 0)
            {
                return; //empty
            }

            // The first non-empty line is the material name, and every later line is a batch
            // candidate.
            tank.MaterialName = contentLines[0].Trim();
            var batches = new List<IMaterialBatchNumberBatch>();

            for (int i = 1; i < contentLines.Count; ++i)
            {
                var m = BatchPattern.Match(contentLines[i]);
                if (!m.Success)
                {
                    // Lines without a "Batch#" entry are skipped rather than rejected.
                    continue;
                }

                // An optional group that did not take part in the match has Value "", so a missing
                // MTL or tag becomes an empty string.
                batches.Add(new Internals.MaterialBatchNumberBatch()
                {
                    MtlNumber = m.Groups["mtl"]?.Value ?? "",
                    TagId = m.Groups["tagId"]?.Value ?? "",
                });
            }

            tank.Batches = batches.AsReadOnly();
        }
    }
}
