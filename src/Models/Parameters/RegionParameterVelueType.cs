/*
 * How a region parameter is edited: free text, a number, or one of its options.
 */
namespace Alrato.DiG.CAD.Main.Models.Parameters;

public enum RegionParameterVelueType
{
    String,
    Number,
    Options,
}
