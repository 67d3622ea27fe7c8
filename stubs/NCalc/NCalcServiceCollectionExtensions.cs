// Stand-in for NCalc.DependencyInjection (not served here): registers NCalc's services in a ServiceCollection.
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using NCalc.Cache;
using NCalc.Factories;

namespace NCalc.DependencyInjection
{
    public static class NCalcServiceCollectionExtensions
    {
        /// <summary>Registers NCalc's default factories and cache (each only if not registered yet).</summary>
        public static NCalcServiceBuilder AddNCalc(this IServiceCollection services)
        {
            services.TryAddSingleton<ILogicalExpressionFactory>(_ => LogicalExpressionFactory.GetInstance());
            services.TryAddSingleton<ILogicalExpressionCache>(_ => LogicalExpressionCache.GetInstance());
            services.TryAddSingleton<IEvaluationVisitorFactory, EvaluationVisitorFactory>();
            services.TryAddSingleton<IExpressionFactory, ExpressionFactory>();
            return new NCalcServiceBuilder(services);
        }
    }

    public sealed class NCalcServiceBuilder(IServiceCollection services)
    {
        public IServiceCollection Services { get; } = services;

        /// <summary>Makes <typeparamref name="T"/> the <see cref="IExpressionFactory"/> that is resolved.</summary>
        public NCalcServiceBuilder WithExpressionFactory<T>() where T : class, IExpressionFactory
        {
            Services.Replace(ServiceDescriptor.Singleton<IExpressionFactory, T>());
            return this;
        }
    }
}
