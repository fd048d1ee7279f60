using System;
using System.Collections.Generic;
using AutoMapper;

namespace NorbeVex.WcfLibrary
{
    /// <summary>
    /// Wrapper class for Automapper
    /// </summary>
    public static class CelloDtoMapper
    {
        /// <summary>
        /// All members forward to AutoMapper's static Mapper, so maps, profiles and formatters are
        /// shared by the whole process. This dictionary adds at most one function per tenant.
        /// MapOverride and MapExtend use that function for every source and destination type, so
        /// the function must check the runtime type of its argument itself. Keys use the default
        /// ordinal, case-sensitive comparison.
        /// </summary>
        private static Dictionary<string, Func<Object, Object>> TenantDTOFunctions = new Dictionary<string, Func<Object, Object>>();
        /// <summary>
        /// Add tenant specific function mapping exceptions
        /// </summary>
        /// <param name="tenantId"></param>
        /// <param name="functionExpression"></param>
        public static void AddTenantMapFunction(string tenantId, Func<Object, Object> functionExpression)
        {
            // The first function registered for a tenant wins, and later calls with the same
            // tenantId are ignored instead of replacing it. A null tenantId makes the dictionary
            // throw ArgumentNullException. A null function can be stored and is then treated as no
            // function.
            if (!TenantDTOFunctions.ContainsKey(tenantId))
            {
                TenantDTOFunctions.Add(tenantId, functionExpression);
            }
            
        }
        /// <summary>
        /// <see cref="Mapper.AddFormatExpression"/>
        /// </summary>
        /// <param name="formatExpression"></param>
        public static void AddFormatExpression(Func<ResolutionContext, string> formatExpression)
        {
            Mapper.AddFormatExpression(formatExpression);
        }
        /// <summary>
        /// <see cref="Mapper.AddFormatter{TValueFormatter})"/>
        /// </summary>
        /// <typeparam name="TValueFormatter"></typeparam>
        /// <returns></returns>
        public static IFormatterCtorExpression<TValueFormatter> AddFormatter<TValueFormatter>() where TValueFormatter : IValueFormatter
        {
            return Mapper.AddFormatter<TValueFormatter>();
        }
        /// <summary>
        /// <see cref="Mapper.AddFormatter(IValueFormatter)"/>
        /// </summary>
        /// <param name="formatter"></param>
        public static void AddFormatter(IValueFormatter formatter)
        {
            Mapper.AddFormatter(formatter);
        }
        /// <summary>
        /// <see cref="Mapper.AddFormatter(Type)"/>
        /// </summary>
        /// <param name="valueFormatterType"></param>
        /// <returns></returns>
        public static IFormatterCtorExpression AddFormatter(Type valueFormatterType)
        {
            return Mapper.AddFormatter(valueFormatterType);
        }
        /// <summary>
        /// <see cref="Mapper.AddGlobalIgnore(string)"/>
        /// </summary>
        /// <param name="startingWith"></param>
        public static void AddGlobalIgnore(string startingWith)
        {
            Mapper.AddGlobalIgnore(startingWith);
        }
        /// <summary>
        /// <see cref="Mapper.AddProfile{TProfile}"/>
        /// </summary>
        /// <typeparam name="TProfile"></typeparam>
        public static void AddProfile<TProfile>() where TProfile : Profile, new()
        {
            Mapper.AddProfile<TProfile>();
        }
        /// <summary>
        /// <see cref="Mapper.AddProfile(Profile)"/>
        /// </summary>
        /// <param name="profile"></param>
        public static void AddProfile(Profile profile)
        {
            Mapper.AddProfile(profile);
        }
        /// <summary>
        /// <see cref="Mapper.AssertConfigurationIsValid()"/>
        /// </summary>
        public static void AssertConfigurationIsValid()
        {
            // Throws when any configured map leaves destination members unmapped, so it belongs
            // after all CreateMap and profile registrations.
            Mapper.AssertConfigurationIsValid();
        }
        /// <summary>
        /// <see cref="Mapper.AssertConfigurationIsValid(string)"/>
        /// </summary>
        /// <param name="profileName"></param>
        public static void AssertConfigurationIsValid(string profileName)
        {
            Mapper.AssertConfigurationIsValid(profileName);
        }
        /// <summary>
        /// <see cref="Mapper.CreateMap{TSource, TDestination}"/>
        /// </summary>
        /// <typeparam name="TSource"></typeparam>
        /// <typeparam name="TDestination"></typeparam>
        /// <returns></returns>
        public static IMappingExpression<TSource, TDestination> CreateMap<TSource, TDestination>()
        {
            return Mapper.CreateMap<TSource, TDestination>();
        }
        /// <summary>
        /// <see cref="Mapper.CreateMap(Type, Type)"/>
        /// </summary>
        /// <param name="sourceType"></param>
        /// <param name="destinationType"></param>
        /// <returns></returns>
        public static IMappingExpression CreateMap(Type sourceType, Type destinationType)
        {
            return Mapper.CreateMap(sourceType, destinationType);
        }
        /// <summary>
        /// <see cref="Mapper.CreateMapExpression{TSource, TDestination}"/>
        /// </summary>
        /// <typeparam name="TSource"></typeparam>
        /// <typeparam name="TDestination"></typeparam>
        /// <returns></returns>
        public static System.Linq.Expressions.Expression<Func<TSource, TDestination>> CreateMapExpression<TSource, TDestination>()
        {
            return Mapper.CreateMapExpression<TSource, TDestination>();
        }
        /// <summary>
        /// <see cref="Mapper.CreateProfile(string)"/>
        /// </summary>
        /// <param name="profileName"></param>
        /// <returns></returns>
        public static IProfileExpression CreateProfile(string profileName)
        {
            return Mapper.CreateProfile(profileName);
        }
        /// <summary>
        /// <see cref="Mapper.CreateProfile(string, Action{IProfileExpression})"/>
        /// </summary>
        /// <param name="profileName"></param>
        /// <param name="profileConfiguration"></param>
        public static void CreateProfile(string profileName, Action<IProfileExpression> profileConfiguration)
        {
            Mapper.CreateProfile(profileName, profileConfiguration);
        }
        /// <summary>
        /// <see cref="Mapper.DynamicMap{TDestination}"/>
        /// </summary>
        /// <typeparam name="TDestination"></typeparam>
        /// <param name="source"></param>
        /// <returns></returns>
        public static TDestination DynamicMap<TDestination>(object source)
        {
            // DynamicMap creates a map for the type pair on first use when none was configured,
            // while Map needs an existing map.
            return Mapper.DynamicMap<TDestination>(source);
        }
        /// <summary>
        /// <see cref="Mapper.DynamicMap{TSource, TDestination}"/>
        /// </summary>
        /// <typeparam name="TSource"></typeparam>
        /// <typeparam name="TDestination"></typeparam>
        /// <param name="source"></param>
        /// <returns></returns>
        public static TDestination DynamicMap<TSource, TDestination>(TSource source)
        {
            return Mapper.DynamicMap<TSource, TDestination>(source);
        }
        /// <summary>
        /// <see cref="Mapper.DynamicMap{TSource, TDestination}(TSource, TDestination)"/>
        /// </summary>
        /// <typeparam name="TSource"></typeparam>
        /// <typeparam name="TDestination"></typeparam>
        /// <param name="source"></param>
        /// <param name="destination"></param>
        public static void DynamicMap<TSource, TDestination>(TSource source, TDestination destination)
        {
            Mapper.DynamicMap<TSource, TDestination>(source, destination);
        }
        /// <summary>
        /// <see cref="Mapper.DynamicMap(object, Type, Type)"/>
        /// </summary>
        /// <param name="source"></param>
        /// <param name="sourceType"></param>
        /// <param name="destinationType"></param>
        /// <returns></returns>
        public static object DynamicMap(object source, Type sourceType, Type destinationType)
        {
            return Mapper.DynamicMap(source, sourceType, destinationType);
        }
        /// <summary>
        /// <see cref="Mapper.DynamicMap(object, object, Type, Type)"/>
        /// </summary>
        /// <param name="source"></param>
        /// <param name="destination"></param>
        /// <param name="sourceType"></param>
        /// <param name="destinationType"></param>
        public static void DynamicMap(object source, object destination, Type sourceType, Type destinationType)
        {
            Mapper.DynamicMap(source, destination, sourceType, destinationType);
        }
        /// <summary>
        /// <see cref="Mapper.FindTypeMapFor{TSource, TDestination}"/>
        /// </summary>
        /// <typeparam name="TSource"></typeparam>
        /// <typeparam name="TDestination"></typeparam>
        /// <returns></returns>
        public static TypeMap FindTypeMapFor<TSource, TDestination>()
        {
            return Mapper.FindTypeMapFor<TSource, TDestination>();
        }
        /// <summary>
        /// <see cref="Mapper.FindTypeMapFor(Type, Type)"/>
        /// </summary>
        /// <param name="sourceType"></param>
        /// <param name="destinationType"></param>
        /// <returns></returns>
        public static TypeMap FindTypeMapFor(Type sourceType, Type destinationType)
        {
            return Mapper.FindTypeMapFor(sourceType, destinationType);
        }
        /// <summary>
        /// <see cref="Mapper.ForSourceType{TSource}"/>
        /// </summary>
        /// <typeparam name="TSource"></typeparam>
        /// <returns></returns>
        public static IFormatterExpression ForSourceType<TSource>()
        {
            return Mapper.ForSourceType<TSource>();
        }
        /// <summary>
        /// <see cref="Mapper.GetAllTypeMaps"/>
        /// </summary>
        /// <returns></returns>
        public static TypeMap[] GetAllTypeMaps()
        {
            return Mapper.GetAllTypeMaps();
        }
        /// <summary>
        /// <see cref="Mapper.Initialize(Action{IConfiguration})"/>
        /// </summary>
        /// <param name="action"></param>
        public static void Initialize(Action<IConfiguration> action)
        {
            // Initialize replaces AutoMapper's whole static configuration, so maps created earlier
            // through CreateMap are dropped.
            Mapper.Initialize(action);
        }
        /// <summary>
        /// <see cref="Mapper.Map{TDestination}"/>
        /// </summary>
        /// <typeparam name="TDestination"></typeparam>
        /// <param name="source"></param>
        /// <returns></returns>
        public static TDestination Map<TDestination>(object source)
        {
            return Mapper.Map<TDestination>(source);
        }
        /// <summary>
        /// <see cref="Mapper.Map{TSource, TDestination}"/>
        /// </summary>
        /// <typeparam name="TSource"></typeparam>
        /// <typeparam name="TDestination"></typeparam>
        /// <param name="source"></param>
        /// <returns></returns>
        public static TDestination Map<TSource, TDestination>(TSource source)
        {
            return Mapper.Map<TSource, TDestination>(source);
        }
        /// <summary>
        /// <see cref="Mapper.Map{TSource, TDestination}(TSource, Action{IMappingOperationOptions})"/>
        /// </summary>
        /// <typeparam name="TSource"></typeparam>
        /// <typeparam name="TDestination"></typeparam>
        /// <param name="source"></param>
        /// <param name="opts"></param>
        /// <returns></returns>
        public static TDestination Map<TSource, TDestination>(TSource source, Action<IMappingOperationOptions> opts)
        {
            return Mapper.Map<TSource, TDestination>(source, opts);
        }
        /// <summary>
        /// <see cref="Mapper.Map{TSource, TDestination}(TSource, TDestination)"/>
        /// </summary>
        /// <typeparam name="TSource"></typeparam>
        /// <typeparam name="TDestination"></typeparam>
        /// <param name="source"></param>
        /// <param name="destination"></param>
        /// <returns></returns>
        public static TDestination Map<TSource, TDestination>(TSource source, TDestination destination)
        {
            return Mapper.Map<TSource, TDestination>(source, destination);
        }
        /// <summary>
        /// <see cref="Mapper.Map(object, Type, Type)"/>
        /// </summary>
        /// <param name="source"></param>
        /// <param name="sourceType"></param>
        /// <param name="destinationType"></param>
        /// <returns></returns>
        public static object Map(object source, Type sourceType, Type destinationType)
        {
            return Mapper.Map(source, sourceType, destinationType);
        }
        /// <summary>
        /// <see cref="Mapper.Map{TSource, TDestination}(TSource, TDestination, Action{IMappingOperationOptions})"/>
        /// </summary>
        /// <typeparam name="TSource"></typeparam>
        /// <typeparam name="TDestination"></typeparam>
        /// <param name="source"></param>
        /// <param name="destination"></param>
        /// <param name="opts"></param>
        /// <returns></returns>
        public static TDestination Map<TSource, TDestination>(TSource source, TDestination destination, Action<IMappingOperationOptions> opts)
        {
            return Mapper.Map<TSource, TDestination>(source, destination, opts);
        }
        /// <summary>
        /// <see cref="Mapper.Map(object, object, Type, Type)"/>
        /// </summary>
        /// <param name="source"></param>
        /// <param name="destination"></param>
        /// <param name="sourceType"></param>
        /// <param name="destinationType"></param>
        /// <returns></returns>
        public static object Map(object source, object destination, Type sourceType, Type destinationType)
        {
            return Mapper.Map(source, destination, sourceType, destinationType);
        }
        /// <summary>
        /// <see cref="Mapper.Map(object, Type, Type, Action{IMappingOperationOptions})"/>
        /// </summary>
        /// <param name="source"></param>
        /// <param name="sourceType"></param>
        /// <param name="destinationType"></param>
        /// <param name="opts"></param>
        /// <returns></returns>
        public static object Map(object source, Type sourceType, Type destinationType, Action<IMappingOperationOptions> opts)
        {
            return Mapper.Map(source, sourceType, destinationType, opts);
        }
        /// <summary>
        /// <see cref="Mapper.Map(object, object, Type, Type, Action{IMappingOperationOptions})"/>
        /// </summary>
        /// <param name="source"></param>
        /// <param name="destination"></param>
        /// <param name="sourceType"></param>
        /// <param name="destinationType"></param>
        /// <param name="opts"></param>
        /// <returns></returns>
        public static object Map(object source, object destination, Type sourceType, Type destinationType, Action<IMappingOperationOptions> opts)
        {
            return Mapper.Map(source, destination, sourceType, destinationType, opts);
        }
        /// <summary>
        /// <see cref="Mapper.Reset"/>
        /// </summary>
        public static void Reset()
        {
            // Only AutoMapper's configuration is cleared. Functions in TenantDTOFunctions stay
            // registered, because nothing here removes them.
            Mapper.Reset();
        }
        /// <summary>
        /// <see cref="Mapper.SkipFormatter{TValueFormatter}"/>
        /// </summary>
        /// <typeparam name="TValueFormatter"></typeparam>
        public static void SkipFormatter<TValueFormatter>() where TValueFormatter : IValueFormatter
        {
            Mapper.SkipFormatter<TValueFormatter>();
        }
        /// <summary>
        /// Checks if Tenant specific mapping exists for tenant if yes applies the exception function
        /// <see cref="Mapper.Map{TSource, TDestination}(TSource)"/>
        /// </summary>
        /// <typeparam name="TSource"></typeparam>
        /// <typeparam name="TDestination"></typeparam>
        /// <param name="source"></param>
        /// <returns></returns>
        public static TDestination MapOverride<TSource, TDestination>(TSource source, string tenantId)
        {
            // Both an entry and a non-null function are required. A tenant with no entry, or with
            // a null function, gets plain AutoMapper mapping. A null tenantId throws
            // ArgumentNullException from the lookup.
            if (TenantDTOFunctions.ContainsKey(tenantId) && TenantDTOFunctions[tenantId] != null)
            {
                // The tenant function receives the unmapped source, not a mapped DTO, and takes
                // the place of the mapping.
                object result = TenantDTOFunctions[tenantId](source);
                // A result that is null or already a TDestination is returned as is. Any other
                // result type falls back to normal mapping: a function that returns a string when
                // a destination class is expected yields Mapper's mapped object instead. For a
                // value-type TDestination, a null result throws on the unboxing cast.
                return (result == null || result is TDestination) ? (TDestination)result : Mapper.Map<TSource, TDestination>(source);
            }
            else
            {
                return Mapper.Map<TSource, TDestination>(source);
            }
        }
        /// <summary>
        /// Checks if Tenant specific mapping exists for tenant if yes apply the exception function after Map. Used for extend mapping.
        /// <see cref="Mapper.Map{TSource, TDestination}(TSource)"/>
        /// </summary>
        /// <typeparam name="TSource"></typeparam>
        /// <typeparam name="TDestination"></typeparam>
        /// <param name="source"></param>
        /// <param name="tenantId"></param>
        /// <returns></returns>
        public static TDestination MapExtend<TSource, TDestination>(TSource source, string tenantId)
        {
            // Mapping always runs first. The tenant function then receives the mapped
            // TDestination, not the source, and may edit it or return a replacement.
            TDestination map = Mapper.Map<TSource, TDestination>(source);

            if (TenantDTOFunctions.ContainsKey(tenantId) && TenantDTOFunctions[tenantId] != null)
            {
                // The function must return a TDestination, or null for a reference type. Any other
                // type throws InvalidCastException here. The same per-tenant function also serves
                // MapOverride, where it receives the source instead.
                map = (TDestination)TenantDTOFunctions[tenantId](map);
            }
            return map;
        }
    }
}
