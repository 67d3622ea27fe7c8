/*
 * Base of the parameter objects a command's ParameterBuilder fills from command-line prompts; each
 * command's parameter class adds its own fields.
 */
namespace Alrato.DiG.Core.Parameters;

public abstract class Parameter
{
}
