/*
 * Declares adding and removing IScanner instances from an aggregator.
 */
using Calvotor.Abstractions.Scanner;

namespace Calvotor.Scanner.Scanner;

interface IScannerAggregatorControl
{
    void AddScanner(IScanner scanner);
    void RemoveScanner(IScanner scanner);
}
