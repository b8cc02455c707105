/*
 * Signals a materials table with an unexpected row or column shape.
 */
using System;

namespace TelmeRix.MaterialBatchNumber
{
    public class MaterialBatchNumberParseException : Exception
    {
        public MaterialBatchNumberParseException(string message) : base(message)
        {
        }
    }
}
