/*
 * Declares a source of new Guid values used as threat identifiers.
 */
using System;

namespace Calvotor.Scanner.Scanner;

public interface IThreatIdGenerator
{
    Guid GenerateId();
}
