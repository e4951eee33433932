// Stand-in for Xamarin.Forms' XamlG build step: for each XAML file whose x:Class has code-behind, writes the x:Name fields and InitializeComponent().
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.Text;

namespace Xamarin.Forms.Xaml.Generator
{
    [Generator]
    public sealed class XamlGenerator : IIncrementalGenerator
    {
        const string X = "http://schemas.microsoft.com/winfx/2009/xaml";
        static readonly string[] Scoped = { "DataTemplate", "ControlTemplate", "Style", "VisualStateManager.VisualStateGroups" };
        static readonly DiagnosticDescriptor NoClass = new DiagnosticDescriptor("XF0001", "XAML without code-behind", "{0}: x:Class {1} has no code-behind; nothing generated", "XamlG", DiagnosticSeverity.Warning, true);
        static readonly DiagnosticDescriptor TwoXaml = new DiagnosticDescriptor("XF0002", "Two XAML files for one class", "{0} has two XAML files: {1} and {2}; exclude one (XamlExclude)", "XamlG", DiagnosticSeverity.Error, true);
        static readonly DiagnosticDescriptor OwnInit = new DiagnosticDescriptor("XF0003", "InitializeComponent written by hand", "{0} writes its own InitializeComponent() and has the XAML {1}; exclude the XAML (XamlExclude) or the hand-written method", "XamlG", DiagnosticSeverity.Error, true);
        static readonly DiagnosticDescriptor BadXaml = new DiagnosticDescriptor("XF0004", "XAML does not parse", "{0}: {1}", "XamlG", DiagnosticSeverity.Error, true);

        sealed class Xaml
        {
            public string Path, Resource, Text;
        }

        public void Initialize(IncrementalGeneratorInitializationContext context)
        {
            var files = context.AdditionalTextsProvider.Where(f => f.Path.EndsWith(".xaml", StringComparison.OrdinalIgnoreCase))
                .Combine(context.AnalyzerConfigOptionsProvider)
                .Select((p, ct) =>
                {
                    p.Right.GetOptions(p.Left).TryGetValue("build_metadata.AdditionalFiles.XamlResourceName", out var res);
                    return new Xaml { Path = p.Left.Path, Resource = res, Text = p.Left.GetText(ct)?.ToString() };
                }).Collect();
            context.RegisterSourceOutput(files.Combine(context.CompilationProvider), (spc, p) => Emit(spc, p.Left, p.Right));
        }

        static void Emit(SourceProductionContext spc, ImmutableArray<Xaml> files, Compilation compilation)
        {
            var xmlns = compilation.SourceModule.ReferencedAssemblySymbols.Concat(new[] { compilation.Assembly })
                .SelectMany(a => a.GetAttributes())
                .Where(a => a.AttributeClass?.ToDisplayString() == "Xamarin.Forms.XmlnsDefinitionAttribute" && a.ConstructorArguments.Length == 2)
                .ToLookup(a => (string)a.ConstructorArguments[0].Value, a => (string)a.ConstructorArguments[1].Value);
            var seen = new Dictionary<string, string>();
            foreach (var f in files.OrderBy(f => f.Path, StringComparer.Ordinal))
            {
                XDocument doc;
                try { doc = XDocument.Parse(f.Text ?? "", LoadOptions.SetLineInfo); }
                catch (Exception e) { spc.ReportDiagnostic(Diagnostic.Create(BadXaml, Location.None, f.Path, e.Message)); continue; }
                var cls = doc.Root.Attribute(XName.Get("Class", X))?.Value;
                if (cls == null) continue;
                var type = compilation.GetTypeByMetadataName(cls);
                if (type == null || type.DeclaringSyntaxReferences.Length == 0) { spc.ReportDiagnostic(Diagnostic.Create(NoClass, Location.None, f.Path, cls)); continue; }
                if (seen.TryGetValue(cls, out var first)) { spc.ReportDiagnostic(Diagnostic.Create(TwoXaml, type.Locations.FirstOrDefault(), cls, first, f.Path)); continue; }
                seen[cls] = f.Path;
                bool ownInit = type.GetMembers("InitializeComponent").OfType<IMethodSymbol>().Any(m => m.Parameters.Length == 0);
                if (ownInit) spc.ReportDiagnostic(Diagnostic.Create(OwnInit, type.Locations.FirstOrDefault(), cls, f.Path));
                spc.AddSource(cls + ".xaml.g.cs", SourceText.From(Source(f, doc, type, compilation, xmlns, ownInit), Encoding.UTF8));
            }
        }

        static string Source(Xaml f, XDocument doc, INamedTypeSymbol type, Compilation compilation, ILookup<string, string> xmlns, bool ownInit)
        {
            var root = TypeName(doc.Root, doc.Root.Name.NamespaceName, doc.Root.Name.LocalName, compilation, xmlns);
            bool isElement = false;
            for (var b = compilation.GetTypeByMetadataName(root.Substring(8)) ?? type.BaseType; b != null; b = b.BaseType) isElement |= b.ToDisplayString() == "Xamarin.Forms.Element";
            // x:Name fields; a name a piece already declares keeps its declaration and is only assigned.
            var fields = new List<(string Name, string Type, bool Declared)>();
            if (isElement)
                foreach (var e in doc.Root.Descendants())
                {
                    var name = e.Attribute(XName.Get("Name", X))?.Value;
                    if (name == null || fields.Any(x => x.Name == name) || e.Ancestors().Any(a => Scoped.Contains(a.Name.LocalName))) continue;
                    var own = type.GetMembers(name).FirstOrDefault();
                    if (own == null) fields.Add((name, TypeName(e, e.Name.NamespaceName, e.Name.LocalName, compilation, xmlns), false));
                    else if (own is IFieldSymbol fs && !fs.IsReadOnly) fields.Add((name, fs.Type.ToDisplayString(SymbolDisplayFormat.FullyQualifiedFormat), true));
                }
            var sb = new StringBuilder("// <auto-generated>XAML: " + f.Path.Replace('\\', '/') + "</auto-generated>\n");
            var full = "global::" + type.ToDisplayString();
            if (f.Resource != null) sb.Append($"[assembly: global::Xamarin.Forms.Xaml.XamlResourceId(\"{f.Resource}\", \"{f.Resource}\", typeof({full}))]\n");
            var ns = type.ContainingNamespace.IsGlobalNamespace ? null : type.ContainingNamespace.ToDisplayString();
            if (ns != null) sb.Append("namespace ").Append(ns).Append("\n{\n");
            sb.Append("    partial class ").Append(type.Name).Append(" : ").Append(root).Append("\n    {\n");
            foreach (var (name, t, _) in fields.Where(x => !x.Declared))
                sb.Append("        [global::System.CodeDom.Compiler.GeneratedCode(\"Xamarin.Forms.Build.Tasks.XamlG\", \"2.0.0.0\")]\n        private ").Append(t).Append(' ').Append(name).Append(";\n");
            if (!ownInit)
            {
                sb.Append("        [global::System.CodeDom.Compiler.GeneratedCode(\"Xamarin.Forms.Build.Tasks.XamlG\", \"2.0.0.0\")]\n        private void InitializeComponent()\n        {\n");
                sb.Append("            global::Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, typeof(").Append(full).Append("));\n");
                foreach (var (name, t, _) in fields)
                    sb.Append($"            {name} = global::Xamarin.Forms.NameScopeExtensions.FindByName<{t}>(this, \"{name}\");\n");
                sb.Append("        }\n");
            }
            sb.Append("    }\n");
            if (ns != null) sb.Append("}\n");
            return sb.ToString();
        }

        // The CLR type of an element: clr-namespace gives the namespace, other xmlns URIs map through [XmlnsDefinition].
        static string TypeName(XElement at, string ns, string local, Compilation compilation, ILookup<string, string> xmlns)
        {
            var args = at.Attribute(XName.Get("TypeArguments", X))?.Value?.Split(',').Select(a =>
            {
                a = a.Trim();
                var i = a.IndexOf(':');
                var ans = i < 0 ? at.GetDefaultNamespace() : at.GetNamespaceOfPrefix(a.Substring(0, i));
                return TypeName(at, ans?.NamespaceName ?? "", i < 0 ? a : a.Substring(i + 1), compilation, xmlns);
            }).ToArray();
            if (ns == X)
            {
                var intrinsic = new Dictionary<string, string> { ["String"] = "string", ["Double"] = "double", ["Boolean"] = "bool" };
                if (intrinsic.TryGetValue(local, out var it)) return it;
            }
            var clrs = ns.StartsWith("clr-namespace:") ? new[] { ns.Substring(ns.IndexOf(':') + 1).Split(';')[0] } : xmlns[ns].ToArray();
            var meta = local + (args != null ? "`" + args.Length : "");
            var hit = clrs.FirstOrDefault(c => compilation.GetTypeByMetadataName(c + "." + meta) != null) ?? clrs.FirstOrDefault() ?? "Xamarin.Forms";
            return "global::" + hit + "." + local + (args != null ? "<" + string.Join(", ", args) + ">" : "");
        }
    }
}
