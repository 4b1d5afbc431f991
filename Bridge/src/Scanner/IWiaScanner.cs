/*
 * Declares the scanner contract and the scan-source kinds used by scanning code.
 */
namespace Bridge.Scanner;

internal interface IWiaScanner
{
    string[] Scan(Scanner[] scanners, bool useFeeder, int dpi, double width, double height);
}

internal enum ScanSources
{
    Unknown,
    Flatbed,
    AutomaticDocumentFeeder
}
