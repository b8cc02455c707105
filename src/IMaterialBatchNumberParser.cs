/*
 * Declares the contract for turning report HTML into a sequence of print jobs.
 */
using System;
using System.Collections.Generic;

namespace TelmeRix.MaterialBatchNumber
{
    public interface IMaterialBatchNumberParser
    {
        IEnumerable<IMaterialBatchNumberJob> Parse(String html);
    }
}
