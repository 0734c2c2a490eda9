/*
 * Declares a collector that accepts IDisposable connections through Collect.
 */
using System;


public interface IConnectionCollector
{
    void Collect( IDisposable connection );
}
