using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Reflection;

/// <summary>
/// Represents the loader that resolves miscellaneous files.
/// </summary>
internal static class AssemblyResolver
{
    /// <summary>
    /// Contains a mapping of assembly names to their resource names.
    /// </summary>
    private static readonly Dictionary<string, bool> UnresolvableAssemblies = new Dictionary<string, bool>();
    private static readonly Dictionary<string, string> Gac = new Dictionary<string, string>();
    private static readonly Dictionary<string, string> System = new Dictionary<string, string>();

    /// <summary>
    /// Initializes static members of the <see cref="AssemblyResolver"/> class.
    /// Builds the dictionaries. This explicit static constructor tells C# to hold off on creating it until its members are called.
    /// </summary>
    static AssemblyResolver()
    {
        Gac.Add("system", "system");
        Gac.Add("system.core", "system.core");
        System.Add("system.core", "system.core.dll");
        Gac.Add("system.runtime.serialization", "system.runtime.serialization");
        Gac.Add("system.servicemodel", "system.servicemodel");
        Gac.Add("system.web", "system.web");
        Gac.Add("system.web.extensions", "system.web.extensions");
        Gac.Add("system.windows.forms", "system.windows.forms");
        Gac.Add("system.xml.linq", "system.xml.linq");
        Gac.Add("system.data.datasetextensions", "system.data.datasetextensions");
        Gac.Add("microsoft.csharp", "microsoft.csharp");
    }

    /// <summary>
    /// Gets the culture name if possible.
    /// </summary>
    /// <param name="culture">The culture.</param>
    /// <returns>The culture name if possible.</returns>
    private static string GetCultureName(CultureInfo culture)
    {
        return culture == null ? string.Empty : culture.Name;
    }

    /// <summary>
    /// Gets loaded assembly.
    /// </summary>
    /// <param name="name">The assembly name.</param>
    /// <returns>The assembly.</returns>
    private static Assembly GetLoadedAssembly(AssemblyName name)
    {
        var domain = AppDomain.CurrentDomain;
        Assembly[] assemblies = domain.GetAssemblies();
        foreach (Assembly assembly in assemblies)
        {
            var assemblyName = assembly.GetName();
            if (string.Equals(assemblyName.Name, name.Name, StringComparison.InvariantCultureIgnoreCase) &&
                string.Equals(GetCultureName(assemblyName.CultureInfo), GetCultureName(name.CultureInfo), StringComparison.InvariantCultureIgnoreCase))
            {
                return assembly;
            }
        }

        return null;
    }

    /// <summary>
    /// Copies from one stream to another.
    /// </summary>
    /// <param name="source">The source stream.</param>
    /// <param name="target">The target stream.</param>
    private static void CopyStream(Stream source, Stream target)
    {
        var buffer = new byte[4 * 1024 * 20]; // 80k buffer
        int count;
        while ((count = source.Read(buffer, 0, buffer.Length)) != 0)
        {
            target.Write(buffer, 0, count);
        }
    }

    /// <summary>
    /// Gets a readable stream.
    /// </summary>
    /// <param name="name">The assembly name.</param>
    /// <returns>A readable stream.</returns>
    private static Stream GetReadableStream(string name)
    {
        var executingAssembly = Assembly.GetExecutingAssembly();
        if (name.EndsWith(".deflate"))
        {
            using (Stream resourceStream = executingAssembly.GetManifestResourceStream(name))
            {
                var compressedReader = new DeflateStream(resourceStream, CompressionMode.Decompress);
                try
                {
                    var uncompressedStream = new MemoryStream();
                    CopyStream(compressedReader, uncompressedStream);
                    uncompressedStream.Position = 0;
                    return uncompressedStream;
                }
                finally
                {
                    compressedReader.Dispose();
                }
            }
        }

        return executingAssembly.GetManifestResourceStream(name);
    }

    /// <summary>
    /// Gets a readable stream from the dictionary.
    /// </summary>
    /// <param name="resources">The dictionary of resources.</param>
    /// <param name="name">The assembly name.</param>
    /// <returns>A readable stream.</returns>
    private static Stream GetResourceStream(Dictionary<string, string> resources, string name)
    {
        string resourceName;
        return resources.TryGetValue(name, out resourceName) ? GetReadableStream(resourceName) : null;
    }

    /// <summary>
    /// Reads a stream.
    /// </summary>
    /// <param name="stream">The stream.</param>
    /// <returns>A byte array.</returns>
    private static byte[] ReadBytes(Stream stream)
    {
        var bytes = new byte[stream.Length];
        stream.Read(bytes, 0, bytes.Length);
        return bytes;
    }

    /// <summary>
    /// Gets the resource assembly.
    /// </summary>
    /// <param name="resources">The dictionary of resources.</param>
    /// <param name="system">The system directory.</param>
    /// <param name="name">The assemblyName.</param>
    /// <returns>The resource assembly.</returns>
    private static Assembly LoadResourceAssembly(Dictionary<string, string> resources, Dictionary<string, string> system, AssemblyName name)
    {
        var dllName = name.Name.ToLowerInvariant();
        if (name.CultureInfo != null && !string.IsNullOrEmpty(name.CultureInfo.Name))
        {
            dllName = string.Format("{0}\\{1}", name.CultureInfo.Name, dllName);
        }

        byte[] assemblyBytes;
        using (Stream assemblyStream = GetResourceStream(resources, dllName))
        {
            if (assemblyStream == null)
            {
                return null;
            }
            assemblyBytes = ReadBytes(assemblyStream);
        }

        using (Stream systemStream = GetResourceStream(system, dllName))
        {
            if (systemStream != null)
            {
                var systemBytes = ReadBytes(systemStream);
                return Assembly.Load(assemblyBytes, systemBytes);
            }
        }
        return Assembly.Load(assemblyBytes);
    }

    /// <summary>
    /// Resolves an assembly.
    /// </summary>
    /// <param name="name">The assembly name.</param>
    /// <returns>The loaded assembly.</returns>
    public static Assembly LoadAssembly(string name)
    {
        if (UnresolvableAssemblies.ContainsKey(name))
        {
            return null;
        }

        var assemblyName = new AssemblyName(name);

        Assembly loadedAssembly = GetLoadedAssembly(assemblyName);
        if (loadedAssembly != null)
        {
            return loadedAssembly;
        }

        loadedAssembly = LoadResourceAssembly(Gac, System, assemblyName);
        if (loadedAssembly == null)
        {
            UnresolvableAssemblies.Add(name, true);
            if (assemblyName.Flags == AssemblyNameFlags.Retargetable)
            {
                loadedAssembly = Assembly.Load(assemblyName);
            }
        }

        return loadedAssembly;
    }

    /// <summary>
    /// Attempts to resolves an assembly.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="args">The event args.</param>
    /// <returns>The loaded assembly.</returns>
    private static Assembly OnResolveAssembly(object sender, ResolveEventArgs args)
    {
        return LoadAssembly(args.Name);
    }

    /// <summary>
    /// Attempts to inject assembly resolution.
    /// </summary>
    public static void RegisterResolver()
    {
        var appDomain = AppDomain.CurrentDomain;
        appDomain.AssemblyResolve += OnResolveAssembly;
    }
}
