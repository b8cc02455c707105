/*
 * Holds one batch line from a tank cell, its MTL number and tag ID. Either is an empty string when
 * the line lacks it, and the internal setters let only this assembly fill them.
 */
using System;

namespace TelmeRix.MaterialBatchNumber
{
    public interface IMaterialBatchNumberBatch
    {
        String MtlNumber { get; }
        String TagId { get; }
    }

    namespace Internals
    {
        internal class MaterialBatchNumberBatch : IMaterialBatchNumberBatch
        {
            public string MtlNumber { get; internal set; }
            public string TagId { get; internal set; }
        }
    }
}
