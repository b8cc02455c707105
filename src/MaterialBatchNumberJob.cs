/*
 * Describes one print job read from the report: its start and end times, tray ID, printing mode
 * and tank list. Callers see only the read-only interface, while the parser fills the internal
 * class. A field that no report line sets keeps its default, so an unset time stays
 * DateTime.MinValue and unset strings or Tanks stay null.
 */
using System;
using System.Collections.Generic;

namespace TelmeRix.MaterialBatchNumber
{
    public interface IMaterialBatchNumberJob
    {
        DateTime PrintingStart { get; }
        DateTime PrintingEnd { get; }
        String TrayId { get; }
        String PrintingMode { get; }
        IReadOnlyList<IMaterialBatchNumberTank> Tanks { get; }
    }

    namespace Internals
    {
        internal class MaterialBatchNumberJob : IMaterialBatchNumberJob
        {
            public DateTime PrintingStart { get; internal set; }
            public DateTime PrintingEnd { get; internal set; }
            public String TrayId { get; internal set; }
            public String PrintingMode { get; internal set; }
            public IReadOnlyList<IMaterialBatchNumberTank> Tanks { get; internal set; }
        }
    }
}
