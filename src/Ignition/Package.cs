/*
 * Resolves assemblies the runtime cannot find by looking in the directories of SearchPath and in
 * the zip archives of SearchPackages, then loading the candidate with the newest timestamp. The
 * static constructor hooks the AssemblyResolve handler once for the whole AppDomain. Creating a
 * Package only opens the archive; it is searched only after the caller adds it to SearchPackages.
 * Dispose takes it back out under the same lock the handler holds, so a package is not removed
 * while a lookup is running.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.IO;

namespace Ignition
{
    public class Package : IDisposable
    {
        private Ionic.Zip.ZipFile file;
        /// <summary>
        /// The handler locks SearchPackages for the whole search and load, so lookups are
        /// serialized with each other and with Dispose.
        /// </summary>
        static Package() {
            SearchPath = new LinkedList<string>();
            SearchPackages = new LinkedList<Package>();
            AppDomain.CurrentDomain.AssemblyResolve += (sender, e) => {
                lock (SearchPackages) {
                    var name = e.Name.Split(',')[0] + ".dll";
                    var file = SearchPath.Select(a => Path.Combine(a, name))
                        .Where(File.Exists)
                        .Select(a => new {
                            DateTime = File.GetLastWriteTime(a),
                            Type = "Path",
                            Path = a,
                            Package = (Package)null
                        })
                        .Concat(SearchPackages.Select(a => new { Package = a, DateTime = a.GetDateTime(name) })
                            .Where(a => a.DateTime.HasValue)
                            .Select(a => new {
                                DateTime = a.DateTime.Value,
                                Type = "Package",
                                Path = (string)null,
                                Package = a.Package
                            }))
                        .DefaultIfEmpty()
                        .Aggregate((newest, a) => newest != null && newest.DateTime > a.DateTime ? newest : a);
                    // With no candidate, DefaultIfEmpty yields one null, and Aggregate returns
                    // that single element unchanged. On equal timestamps the later candidate wins,
                    // so a package beats a path.
                    if (file == null)
                        return null;
                    if (file.Type == "Path")
                        return Assembly.LoadFile(file.Path);
                    return file.Package.Resolve(name);
                }
            };
        }
        public string FileName { get; private set; }
        public string Password { get; private set; }
        public Package(string fileName) : this(fileName, null) { }
        public Package(string fileName, string password) {
            file = new Ionic.Zip.ZipFile(FileName = fileName);
            Password = password;
        }
        private DateTime? GetDateTime(string name) {
            if (file.EntryFileNames.Contains(name))
                return file[name].LastModified;
            return null;
        }
        private Assembly Resolve(string name) {
            if (file.EntryFileNames.Contains(name)) {
                // The entry is opened with the package's password, and all of its bytes are
                // gathered into one array that is loaded from memory.
                using (var stream = file[name].OpenReader(Password))
                using (var reader = new BinaryReader(stream))
                    return Assembly.Load(Ignition.Linq.EnumerableEx.Repeat(reader).TakeWhile(a => a.BaseStream.Position < a.BaseStream.Length).SelectMany(a => a.ReadBytes((int)Math.Min(a.BaseStream.Length, int.MaxValue))).ToArray());
            }
            return null;
        } 
        public static LinkedList<string> SearchPath { get; private set; }
        public static LinkedList<Package> SearchPackages { get; private set; }
        public void Dispose() {
            // Disposing more than once is harmless because the archive is set to null after its
            // first disposal.
            lock (SearchPackages) {
                SearchPackages.Remove(this);
                if (file != null)
                    file.Dispose();
                file = null;
            }
            GC.SuppressFinalize(this);
        }
        ~Package() {
            Dispose();
        }

    }
}
