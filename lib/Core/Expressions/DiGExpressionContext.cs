/*
 * The expression factory the DiG programs register with NCalc: NCalc's own factory, except that an
 * expression given no culture uses the invariant one (NCalc's default is the current culture), so
 * parameter expressions such as "DN*1.5" read the same on any Windows locale.
 */
using System.Globalization;
using NCalc;
using NCalc.Cache;
using NCalc.Factories;

namespace Alrato.DiG.Core.Expressions;

public class DiGExpressionContext(
    ILogicalExpressionFactory logicalExpressionFactory,
    ILogicalExpressionCache cache,
    IEvaluationVisitorFactory evaluationVisitorFactory) : IExpressionFactory
{
    private readonly ExpressionFactory _factory = new(logicalExpressionFactory, cache, evaluationVisitorFactory);

    public Expression Create(string expression, ExpressionConfiguration? configuration = null,
        ExpressionContext? context = null, CultureInfo? cultureInfo = null) =>
        _factory.Create(expression, configuration, context, cultureInfo ?? CultureInfo.InvariantCulture);

    public Expression Create(LogicalExpression logicalExpression, ExpressionConfiguration? configuration = null,
        ExpressionContext? context = null, CultureInfo? cultureInfo = null) =>
        _factory.Create(logicalExpression, configuration, context, cultureInfo ?? CultureInfo.InvariantCulture);
}
