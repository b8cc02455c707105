/*
 * Represents one column of a materials table. Name comes from the header, MaterialName from the
 * cell's first line, and Batches from the later lines that match the batch pattern. An empty cell
 * leaves MaterialName and Batches null.
 */
using System;
using System.Collections.Generic;

namespace TelmeRix.MaterialBatchNumber
{
    public interface IMaterialBatchNumberTank
    {
        String Name { get; }
        String MaterialName { get; }
        IReadOnlyList<IMaterialBatchNumberBatch> Batches { get; }
    }

    namespace Internals
    {
        internal class MaterialBatchNumberTank : IMaterialBatchNumberTank
        {
            public string Name { get; internal set; }
            public string MaterialName { get; internal set; }
            public IReadOnlyList<IMaterialBatchNumberBatch> Batches { get; internal set; }
        }
    }
}
