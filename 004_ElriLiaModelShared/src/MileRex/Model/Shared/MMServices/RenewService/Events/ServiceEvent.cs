using System;
using System.IO;

namespace MileRex.Model.Shared.MMServices.RenewService.Events
{
    /// <summary>
    /// A named event that other processes see: it is set while a flag file of its name exists in
    /// the temp folder. The instance that created it removes the flag when disposed.
    /// </summary>
    public class ServiceEvent : IDisposable
    {
        private readonly bool _owner;

        public ServiceEvent(string name) : this(name, false)
        {
        }

        /// <param name="owner">This instance owns the event and removes its flag when disposed.</param>
        public ServiceEvent(string name, bool owner)
        {
            Name = name;
            _owner = owner;
        }

        public string Name { get; }

        private string FlagPath => Path.Combine(Path.GetTempPath(), Name + ".event");

        public bool IsSet => File.Exists(FlagPath);

        public void Set() => File.WriteAllText(FlagPath, string.Empty);

        public void Reset() => File.Delete(FlagPath);

        public void Dispose()
        {
            if (_owner)
                Reset();
        }
    }
}
