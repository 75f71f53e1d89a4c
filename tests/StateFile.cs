/*
 * Gives each test its own service state. StateFile copies the sample XML to a unique temporary
 * file and points KILLER_SERVICE_STATE at it, and ServiceTest builds one StateFile per test. Tests
 * edit Xml through Root, Find and Set, then Save it for the service to read, and Reload picks up
 * what the service wrote. Parallel tests are disabled because the environment variable is shared
 * across the whole process.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using KillerService;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// A copy of the sample service state for one test, pointed to by KILLER_SERVICE_STATE.
    /// </summary>
    public class StateFile
    {
        /// <summary>
        /// Resolved four directories above the test output directory, so it depends on the build
        /// layout.
        /// </summary>
        public static readonly string Sample = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../stubs/KillerNetworkServiceLib/sample-state.xml");

        public readonly string FilePath;
        public XDocument Xml;

        public StateFile()
        {
            // A new GUID per instance keeps tests from sharing a file. The file is written before
            // the variable is set, so it already exists when the service looks for it.
            FilePath = Path.Combine(Path.GetTempPath(), "killer-state-" + Guid.NewGuid().ToString("N") + ".xml");
            Xml = XDocument.Load(Sample);
            Save();
            Environment.SetEnvironmentVariable("KILLER_SERVICE_STATE", FilePath);
        }

        public XElement Root { get { return Xml.Root; } }

        public XElement Find(string strList, string strName)
        {
            // Matches on either Name or MACAddress, and throws if nothing matches.
            return Root.Element(strList).Elements().First(e => (string)e.Attribute("Name") == strName || (string)e.Attribute("MACAddress") == strName);
        }

        public void Set(string strElement, object oValue)
        {
            // Sets the value of a direct child of the root, creating that child if it is missing.
            Root.SetElementValue(strElement, oValue);
            Save();
        }

        public void Save()
        {
            Xml.Save(FilePath);
        }

        /// <summary>
        /// Reads back what the service stored.
        /// </summary>
        public XElement Reload()
        {
            Xml = XDocument.Load(FilePath);
            return Root;
        }

    }

    /// <summary>
    /// Each test gets its own state file and a service connected to it, shut down afterwards.
    /// </summary>
    public abstract class ServiceTest : IDisposable
    {
        protected readonly StateFile State = new StateFile();
        private IKillerNetworkService _service;

        protected IKillerNetworkService Service
        {
            get
            {
                // Created on first use, so a test can save its edits before the service reads
                // them. Initialize must succeed, or the test fails here.
                if (_service == null)
                {
                    _service = KillerNetworkServiceFactory.CreateService();
                    Assert.True(_service.Initialize());
                }
                return _service;
            }
        }

        public void Dispose()
        {
            if (_service != null)
            {
                // Only a service that was actually created is shut down.
                _service.Shutdown();
            }
        }
    }
}
