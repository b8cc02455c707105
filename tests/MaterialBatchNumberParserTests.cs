/*
 * These xUnit tests fix how the parser reads report HTML. A "Printing start" line opens a new job.
 * Rows of a table become tanks and batches. Malformed tables fail only when the jobs are
 * enumerated. Missing parts come back as null, and present but empty parts come back as empty
 * strings.
 */
using System;
using System.Linq;
using Xunit;

namespace TelmeRix.MaterialBatchNumber.Tests
{
    public class MaterialBatchNumberParserTests
    {
        /// <summary>
        /// ToArray forces full enumeration, so any error the lazy parser raises surfaces inside the
        /// calling test.
        /// </summary>
        static IMaterialBatchNumberJob[] Parse(String html) => new MaterialBatchNumberParser().Parse(html).ToArray();

        [Fact]
        public void ParsesJobsWithTheirTanksAndBatches()
        {
            // The second start line opens a second job, and no table follows it.
            var jobs = Parse(
                "<p>Printing start: 05/03/21 14:07:09</p><p>Printing end: 05/03/21 16:45:30</p>" +
                "<p>Job 1, Tray ID: 1001</p><p>Job 1, Printing mode: High Quality</p>" +
                "<table><tr><th>Model 1</th><th>Support</th></tr>" +
                "<tr><td>Rigid White<br>Batch#1: MTL2041 TagID: 8812<br>Batch#2: MTL2042</td>" +
                "<td>Support Gel<br>Batch#1: MTL3105 TagID: 9920</td></tr></table>" +
                "<p>Printing start: 06/03/21 09:00:00</p>");

            Assert.Equal(2, jobs.Length);
            var job = jobs[0];
            // Dates are read as day/month/two-digit year: 05/03/21 14:07:09 becomes 5 March 2021.
            Assert.Equal(new DateTime(2021, 3, 5, 14, 7, 9), job.PrintingStart);
            Assert.Equal(new DateTime(2021, 3, 5, 16, 45, 30), job.PrintingEnd);
            Assert.Equal("1001", job.TrayId);
            Assert.Equal("High Quality", job.PrintingMode);
            Assert.Equal(new[] { "Model 1", "Support" }, job.Tanks.Select(t => t.Name));
            Assert.Equal(new[] { "Rigid White", "Support Gel" }, job.Tanks.Select(t => t.MaterialName));
            // Batch#2 has no TagID part, so its TagId is empty, which leaves the trailing space in
            // "MTL2042 ".
            Assert.Equal(new[] { "MTL2041 8812,MTL2042 ", "MTL3105 9920" },
                job.Tanks.Select(t => String.Join(",", t.Batches.Select(b => b.MtlNumber + " " + b.TagId))));
            Assert.Equal(new DateTime(2021, 3, 6, 9, 0, 0), jobs[1].PrintingStart);
            Assert.Null(jobs[1].Tanks);
        }

        /// <summary>
        /// One table has a header row and no data row. The other has fewer data cells than headers.
        /// Neither throws until enumeration.
        /// </summary>
        [Theory]
        [InlineData("<table><tr><th>Model 1</th></tr></table>")]
        [InlineData("<table><tr><th>Model 1</th><th>Support</th></tr><tr><td>Rigid White</td></tr></table>")]
        public void MalformedTableThrowsOnlyWhenEnumerated(String table)
        {
            var jobs = new MaterialBatchNumberParser().Parse("<p>Printing start: 05/03/21 14:07:09</p>" + table);

            Assert.Throws<MaterialBatchNumberParseException>(() => jobs.ToArray());
        }

        [Fact]
        public void LinesBeforeTheFirstStartLineAreIgnored()
        {
            // The Tray ID line and the table come before any start line, so they attach to no job.
            var job = Parse("<p>Report, Tray ID: 9</p><table><tr></tr></table>" +
                "<p>Printing start: 05/03/21 14:07:09</p>").Single();

            Assert.Null(job.TrayId);
            Assert.Null(job.Tanks);
        }

        [Fact]
        public void CellLinesGiveMaterialNameAndBatches()
        {
            var tanks = Parse("<p>Printing start: 05/03/21 14:07:09</p>" +
                "<table><tr><th>Model 1</th><th>Model 2</th></tr>" +
                "<tr><td></td><td>Rigid White<br>no batch here<br>Batch#1:</td></tr></table>").Single().Tanks;

            // An empty cell yields null for both the name and the batches. A bare "Batch#1:"
            // yields empty strings, and lines that are neither the first line nor a batch line are
            // skipped.
            Assert.Null(tanks[0].MaterialName);
            Assert.Null(tanks[0].Batches);
            var batch = tanks[1].Batches.Single();
            Assert.Equal("", batch.MtlNumber);
            Assert.Equal("", batch.TagId);
        }
    }
}
