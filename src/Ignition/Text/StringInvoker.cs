using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Diagnostics.Contracts;
using System.Linq;
using System.Linq.Expressions;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using Ignition.Linq;

using Microsoft.CSharp;

namespace Ignition.Text
{
    public sealed class StringInvoker
    {
        /// <summary>
        /// Exception thrown when compilation of a generated method fails.
        /// </summary>
        public class CodeCompilationException
            :  Exception
        {
            public CompilerErrorCollection Errors { get; set; }

            public CodeCompilationException(CompilerErrorCollection errors)
                : base(string.Join("\r\n", errors.Cast<CompilerError>().Select(a => a.ToString()).ToArray()))
            {
                Errors = errors;
            }
        }

        private const string Namespace = "Temp";
        private const string TypeName = "_Generated_TypeName_";
        private const string MethodName = "TempMain";

        private const string SourceTemplateStartFunction = "public static class _Generated_TypeName_\r\n{\r\n\tpublic static dynamic TempMain(";
        private const string SourceTemplateEndParameters = ")\r\n\t{";
        private const string SourceTemplateEndFunction = "\t}\r\n}";

        public static readonly StringInvoker Default = new StringInvoker();

        public static string[] GetDefaultReferences()
        {
            // Default references are the entry assembly's direct references plus the entry
            // assembly itself, by file name only.
            return Assembly.GetEntryAssembly().GetReferencedAssemblies().Select(a => a.Name + ".dll").Append(Path.GetFileName(Assembly.GetEntryAssembly().CodeBase)).ToArray();
        }

        public TDelegate Evaluate<TDelegate>(string code, string filename, params ParameterExpression[] parameters)
        {
            return Evaluate<TDelegate>(code, filename, GetDefaultReferences(), parameters);
        }

        public TDelegate Evaluate<TDelegate>(string code, string filename, string[] references, params ParameterExpression[] parameters)
        {
            if (!typeof(TDelegate).IsSubclassOf(typeof(Delegate)))
                throw new ArgumentException("type parameter TDelegate must be a Delegate type", "TDelegate");

            // The key holds the references array itself, so equal contents in a new array form a
            // new key; parameters are not in the key either.
            var key = Tuple.Create(code, filename, references, typeof(TDelegate));

            // Default is shared by all threads, so the cache is only read and written under its lock.
            dynamic cached;
            lock (cache)
                cache.TryGetValue(key, out cached);
            if (cached != null)
                return cached;

            var type = EvaluateInternal(code, filename, references, parameters);

            // The lambda forwards its parameters straight to TempMain, so their count, order and
            // types must match TDelegate.
            var compiled = Expression.Lambda<TDelegate>(Expression.Call(type.GetMethod(MethodName), parameters), parameters).Compile();
            lock (cache)
                cache[key] = compiled;
            return compiled;
        }

        // Uses the generated type and TempMain method (see above).
        private Type EvaluateInternal(string code, string filename, string[] references, IEnumerable<ParameterExpression> parameters)
        {
            using (var provider = new CSharpCodeProvider())
            {
                var cp = new CompilerParameters(references) {
                    GenerateInMemory = true
                };
                var cr = provider.CompileAssemblyFromSource(cp, PreprocessSourceCode(cp, code, filename, parameters));

                if (cr.Errors.HasErrors)
                    throw new CodeCompilationException(cr.Errors);

                // The generated class is declared with no namespace, so it is found by the bare
                // type name.
                return cr.CompiledAssembly.GetType(TypeName);
            }
        }

        private static readonly HashSet<string> resolveFolders = new HashSet<string>();

        private Dictionary<Tuple<string, string, string[], Type>, dynamic> cache = new Dictionary<Tuple<string, string, string[], Type>, dynamic>();

        private string PreprocessSourceCode(CompilerParameters cp, string source, string filename, IEnumerable<ParameterExpression> parameters)
        {
            var rt = new StringBuilder();
            var classes = new StringBuilder();
            // Starts inside the method body; switches to the class buffer on a class or namespace
            // line and back once braces balance.
            var process = rt;   // Each line is sorted outside the function or inside the function (classes or rt).
            var flags = new HashSet<string>();
            var info = new Dictionary<string, string>();
            var regexUsing = new Regex("using\\s+[A-Za-z0-9\\._]+;", RegexOptions.Compiled);
            var regexReference = new Regex("^\\s*#?reference\\s+[\"']?(.*?)[\"']?;", RegexOptions.Compiled);
            // http://stackoverflow.com/questions/171480/regex-grabbing-values-between-quotation-marks
            var regexString = new Regex("((\"([^\"]|\\\\\")*?\")|('([^']|\\\\')*?')|(@\"([^\"]|\"\"|\\r|\\n)*?\"))", RegexOptions.Compiled);
            var regexClass = new Regex("\\b(class|namespace)\\b", RegexOptions.Compiled);
            // Each Split adds one more than the brace count, so the two extra ones cancel: "{{"
            // adds 3 and "}" removes 2, net +1.
            var pushes = 0; // Counts the curly tally. Class parsing ends when it reaches zero.

            rt.Append(SourceTemplateStartFunction);
            rt.Append(parameters.Select(a => ConvertGenericName(a.Type) + " " + a.Name).Join(", "));
            rt.AppendLine(SourceTemplateEndParameters);
            // Maps the first user line to line 1 of the given file so compiler errors point at the
            // snippet.
            rt.AppendLine(LineDirective(1, filename));

            source.Split(new[] { "\r\n", "\r", "\n" }, StringSplitOptions.None).Run((str, idx) =>
            {
                var line = idx + 1; // idx is zero-based.
                Match m = null;

                if ((m = regexUsing.Match(str)).Success)
                {
                    // The first using line prepends its own line directive plus a hidden marker;
                    // later using lines go right after that directive.
                    if (flags.Add("using"))
                    {
                        info["using"] = LineDirective(line, filename) + "\r\n";
                        rt.Insert(0, "#line hidden\r\n");
                        rt.Insert(0, info["using"]);    // I usually don't get added at index 0 so I concatenate as well.
                    }
                    // Inserted into process, which is only rt while outside a class, so the offset
                    // assumes the directive sits at index 0.
                    process.Insert(info["using"].Length, str + "\r\n");
                }

                else if ((m = regexReference.Match(str)).Success)
                {
                    string assemblyName = m.Groups[1].Value;
                    // References resolve next to the entry assembly, with .dll added when missing.
                    string file = Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), assemblyName.EndsWith(".dll") ? assemblyName : assemblyName + ".dll");
                    cp.ReferencedAssemblies.Add(file);

                    // http://stackoverflow.com/questions/1373100/how-to-add-folder-to-assembly-search-path-at-runtime-in-net
                    // One resolve handler per folder, however many snippets name it, on any thread.
                    lock (resolveFolders)
                        if (file.Contains("\\") && resolveFolders.Add(Path.GetDirectoryName(file)))
                            AppDomain.CurrentDomain.AssemblyResolve += (sender, e) => {
                                string dependency = Path.Combine(Path.GetDirectoryName(file), e.Name.Split(',').First() + ".dll");

                                if (File.Exists(dependency))
                                    return Assembly.LoadFile(dependency);
                                else
                                    return null;
                            };
                }

                else
                {
                    // Strings must be removed before counting curlies and checking class statements.
                    var stripped = regexString.Replace(str, string.Empty);

                    // Class statements end up at the top (outside of the main function); all other statements float down inside it.
                    // Classes must be relegated to a separate buffer because they can only live outside functions.

                    if (regexClass.IsMatch(stripped))
                    {
                        process = classes;
                        process.AppendLine(LineDirective(line, filename));
                    }

                    pushes += stripped.Split('{').Length;
                    pushes -= stripped.Split('}').Length;

                    // After a run of using lines the hidden region is closed by restating the
                    // current line.
                    if (flags.Remove("using"))
                        process.AppendLine(LineDirective(line, filename));

                    process.AppendLine(str);

                    // Back to the method body only when braces balance on a line that does not
                    // itself open a class.
                    if (process != rt && pushes == 0 && !regexClass.IsMatch(stripped))
                    {
                        process = rt;
                        process.AppendLine(LineDirective(line, filename));
                    }
                }
            });

            // In case the code defines no return statement of its own.
            // Place above end function declarations!
            rt.AppendLine("#line hidden");
            // Keeps the dynamic method valid when the snippet has no return of its own.
            rt.AppendLine("return null;");

            rt.AppendLine(SourceTemplateEndFunction);
            // Classes are placed after the generated class so they stay top-level.
            rt.AppendLine(classes.ToString());

            return rt.ToString();
        }

        // As part of a method signature, "System.Collections.Generic.Queue`1[System.Linq.Expressions.ParameterExpression]" is not valid. 
        private static string ConvertGenericName(Type type)
        {
            string result = type.FullName;

            if (type.IsGenericType)
                result = result.Substring(0, result.IndexOf('`')) + "<" + type.GetGenericArguments().Select(ConvertGenericName).Join(", ") + ">";

            return result;
        }

        // http://stackoverflow.com/questions/1304963/how-to-get-the-filename-and-line-number-while-parsing-a-c-source
        private string LineDirective(int line, string filename)
        {
            // Without a file name the directive only renumbers lines.
            if (filename != null)
                return "#line " + line + " \"" + filename + "\"";
            else
                return "#line " + line;
        }
    }

}
