/*
 * What a DiG CAD plug-in offers the shared CAD code: its service provider.
 */
using System;

namespace Alrato.DiG.CAD.Public.Interface;

public interface IDiGApp
{
    IServiceProvider Services { get; }
}
