/*
 * Reads the report file named by the first argument, parses it into jobs and prints each job with
 * its tanks indented under it and each tank's batches under the tank. A parse error goes to
 * standard error and the program exits with code 1; otherwise it exits with 0.
 */
using System;
using System.IO;
using TelmeRix.MaterialBatchNumber;

// Prints each job of the report named on the command line with its tanks and batches.
try
{
    // The parser raises its errors lazily, while the jobs are being enumerated, so the whole loop
    // must sit inside the try and not only the Parse call.
    foreach (var job in new MaterialBatchNumberParser().Parse(File.ReadAllText(args[0])))
    {
        Console.WriteLine($"Job {job.PrintingStart:yyyy-MM-dd HH:mm:ss} to {job.PrintingEnd:yyyy-MM-dd HH:mm:ss}, " +
            $"tray {job.TrayId}, mode {job.PrintingMode}");
        // A job with no table has null Tanks, and a cell with no batch lines has null Batches, so
        // each loop falls back to an empty array.
        foreach (var tank in job.Tanks ?? Array.Empty<IMaterialBatchNumberTank>())
        {
            Console.WriteLine($"  {tank.Name}: {tank.MaterialName}");
            foreach (var batch in tank.Batches ?? Array.Empty<IMaterialBatchNumberBatch>())
            {
                Console.WriteLine($"    {batch.MtlNumber} TagID {batch.TagId}");
            }
        }
    }
}
catch (MaterialBatchNumberParseException e)
{
    Console.Error.WriteLine(e.Message);
    return 1;
}
return 0;
