using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Loader;
using System.Text;
using Microsoft.AspNetCore.Razor.Language;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;

namespace Rhythm.Text.Templating
{
    /// <summary>
    /// Turns Razor text into a C# class derived from a given base type, compiles it in memory and
    /// loads it. Each call builds a new assembly; nothing is cached but the metadata of referenced
    /// assembly files.
    /// </summary>
    internal static class RazorTemplateCompiler
    {
        private const string GeneratedNamespace = "Rhythm.Text.Templating.Generated";
        private const string TemplateFileName = "Template.cshtml";

        private static readonly ConcurrentDictionary<string, MetadataReference> references = new ConcurrentDictionary<string, MetadataReference>(StringComparer.Ordinal);

        /// <summary>
        /// Returns the generated type, which has a public parameterless constructor, and its C#
        /// source. Parse and compile errors throw TemplateException with def attached.
        /// </summary>
        public static Type Compile(string code, Type baseType, Type modelType, IEnumerable<string> namespaces, IEnumerable<string> assemblies, TemplateDef def, out string sourceCode)
        {
            if (code == null)
                throw new ArgumentNullException(nameof(code));

            string className = "Template_" + Guid.NewGuid().ToString("N");

            // With an object model, Model is typed dynamic in the template, so "@Model.Name" binds
            // to the runtime type of the model.
            string baseTypeName = GetTypeName(baseType, modelType == typeof(object));

            sourceCode = Generate(code, className, baseTypeName, namespaces, def);

            byte[] image = Emit(sourceCode, className, GetReferencePaths(baseType, modelType, assemblies), def);

            Assembly assembly;
            using (var stream = new MemoryStream(image))
            {
                assembly = GetLoadContext(baseType, modelType).LoadFromStream(stream);
            }

            return assembly.GetType(GeneratedNamespace + "." + className, true);
        }

        private static string Generate(string code, string className, string baseTypeName, IEnumerable<string> namespaces, TemplateDef def)
        {
            string[] imports = namespaces
                .Where(n => !string.IsNullOrWhiteSpace(n))
                .Select(n => "@using " + n.Trim())
                .ToArray();

            // The file system is only asked for import files, and a plain engine has none.
            RazorProjectEngine engine = RazorProjectEngine.Create(RazorConfiguration.Default, RazorProjectFileSystem.Create(AppContext.BaseDirectory), builder =>
            {
                builder.Features.Add(new SuppressMetadataFeature());
                builder.SetNamespace(GeneratedNamespace);
                builder.ConfigureClass((document, node) =>
                {
                    node.ClassName = className;
                    node.BaseType = baseTypeName;
                });
                if (imports.Length != 0)
                    builder.AddDefaultImports(imports);
            });

            RazorCSharpDocument document = engine.Process(new TemplateProjectItem(code)).GetCSharpDocument();

            RazorDiagnostic[] errors = document.Diagnostics.Where(d => d.Severity == RazorDiagnosticSeverity.Error).ToArray();
            if (errors.Length != 0)
                throw new TemplateException(FormatErrors("The template could not be parsed:", errors), null, def);

            return document.GeneratedCode;
        }

        private static byte[] Emit(string sourceCode, string assemblyName, IEnumerable<string> referencePaths, TemplateDef def)
        {
            SyntaxTree tree = CSharpSyntaxTree.ParseText(sourceCode, CSharpParseOptions.Default.WithLanguageVersion(LanguageVersion.Latest), TemplateFileName, Encoding.UTF8);

            CSharpCompilation compilation = CSharpCompilation.Create(
                assemblyName,
                new[] { tree },
                referencePaths.Select(p => references.GetOrAdd(p, path => MetadataReference.CreateFromFile(path))),
                new CSharpCompilationOptions(OutputKind.DynamicallyLinkedLibrary, optimizationLevel: OptimizationLevel.Release));

            using (var stream = new MemoryStream())
            {
                var result = compilation.Emit(stream);
                if (!result.Success)
                {
                    Diagnostic[] errors = result.Diagnostics.Where(d => d.Severity == DiagnosticSeverity.Error).ToArray();
                    throw new TemplateException(FormatErrors("The template could not be compiled:", errors), null, def);
                }

                return stream.ToArray();
            }
        }

        private static string FormatErrors<T>(string title, T[] errors)
        {
            return title + System.Environment.NewLine + string.Join(System.Environment.NewLine, errors);
        }

        /// <summary>
        /// The runtime's trusted assemblies, Rhythm, the assemblies of the base and model types
        /// (with their base types and type arguments) and the extra paths. The first existing file
        /// of a given name wins, so an extra path never doubles a loaded assembly.
        /// </summary>
        private static IEnumerable<string> GetReferencePaths(Type baseType, Type modelType, IEnumerable<string> assemblies)
        {
            var paths = new List<string>();

            if (AppContext.GetData("TRUSTED_PLATFORM_ASSEMBLIES") is string trusted)
                paths.AddRange(trusted.Split(Path.PathSeparator, StringSplitOptions.RemoveEmptyEntries));

            paths.Add(typeof(TemplateBase).Assembly.Location);

            var types = new HashSet<Type>();
            AddTypeAssemblies(baseType, types, paths);
            AddTypeAssemblies(modelType, types, paths);

            paths.AddRange(assemblies);

            var names = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            return paths
                .Where(p => File.Exists(p) && names.Add(Path.GetFileName(p)))
                .ToArray();
        }

        private static void AddTypeAssemblies(Type type, HashSet<Type> types, List<string> paths)
        {
            for (; type != null && types.Add(type); type = type.BaseType)
            {
                // An assembly loaded from bytes, such as a module's, has no location: its copy in
                // Storage/Dependency is referenced. One built in memory has neither and is left out.
                paths.Add(type.Assembly.Location.Length != 0 ? type.Assembly.Location : Rhythm.Reflection.AssemblyLoader.GetDependencyPath(type.Assembly.GetName().Name));

                if (type.HasElementType)
                    AddTypeAssemblies(type.GetElementType(), types, paths);

                foreach (Type argument in type.GetGenericArguments())
                    AddTypeAssemblies(argument, types, paths);
            }
        }

        /// <summary>
        /// A template is loaded beside its base or model type when that type lives in a load
        /// context of its own, such as a module's, so that it sees the same assemblies.
        /// </summary>
        private static AssemblyLoadContext GetLoadContext(Type baseType, Type modelType)
        {
            foreach (Type type in new[] { baseType, modelType })
            {
                AssemblyLoadContext context = AssemblyLoadContext.GetLoadContext(type.Assembly);
                if (context != null && context != AssemblyLoadContext.Default)
                    return context;
            }

            return AssemblyLoadContext.Default;
        }

        /// <summary>
        /// The C# name of a closed type, such as global::A.B&lt;global::C&gt;. Nested types are
        /// joined with '.', and their type arguments are shared out along the nesting.
        /// </summary>
        private static string GetTypeName(Type type, bool objectAsDynamic)
        {
            Type[] arguments = type.IsGenericType ? type.GetGenericArguments() : Type.EmptyTypes;
            return GetTypeName(type, arguments, arguments.Length, objectAsDynamic);
        }

        private static string GetTypeName(Type type, Type[] arguments, int count, bool objectAsDynamic)
        {
            if (type.IsArray)
                return GetArgumentName(type.GetElementType(), objectAsDynamic) + "[" + new string(',', type.GetArrayRank() - 1) + "]";

            string name = type.Name;
            int own = 0;
            int tick = name.IndexOf('`');
            if (tick >= 0)
            {
                own = int.Parse(name.Substring(tick + 1));
                name = name.Substring(0, tick);
            }

            string prefix = type.IsNested
                ? GetTypeName(type.DeclaringType, arguments, count - own, objectAsDynamic) + "."
                : "global::" + (string.IsNullOrEmpty(type.Namespace) ? "" : type.Namespace + ".");

            if (own > 0)
                name += "<" + string.Join(", ", arguments.Skip(count - own).Take(own).Select(a => GetArgumentName(a, objectAsDynamic))) + ">";

            return prefix + name;
        }

        private static string GetArgumentName(Type type, bool objectAsDynamic)
        {
            if (objectAsDynamic && type == typeof(object))
                return "dynamic";

            return GetTypeName(type, objectAsDynamic);
        }

        /// <summary>
        /// The template text as the single in-memory file the engine processes.
        /// </summary>
        private sealed class TemplateProjectItem : RazorProjectItem
        {
            private readonly string code;

            public TemplateProjectItem(string code)
            {
                this.code = code;
            }

            public override string BasePath => "/";

            public override string FilePath => "/" + TemplateFileName;

            public override string PhysicalPath => null;

            public override bool Exists => true;

            public override Stream Read()
            {
                return new MemoryStream(Encoding.UTF8.GetBytes(code));
            }
        }

        /// <summary>
        /// Leaves out the assembly attributes and checksum that ASP.NET uses to find compiled
        /// views; a template needs none of them.
        /// </summary>
        private sealed class SuppressMetadataFeature : RazorEngineFeatureBase, IConfigureRazorCodeGenerationOptionsFeature
        {
            public int Order => 0;

            public void Configure(RazorCodeGenerationOptionsBuilder options)
            {
                options.SuppressMetadataAttributes = true;
                options.SuppressChecksum = true;
            }
        }
    }
}
