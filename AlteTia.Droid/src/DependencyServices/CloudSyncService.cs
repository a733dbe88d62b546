/*
 * Android version of the cloud sync contract that reports no cloud support. SupportCloudSync is
 * always false, and each storage, read, delete or notify call throws NotSupportedException, so
 * callers must check the flag before using any of them.
 */
using System;
using AlteTia.Core.DependencyServices;

namespace AlteTia.Droid.DependencyServices
{
    public class CloudSyncService : ICloudSyncService
    {
        public bool SupportCloudSync => false;

        public event CloudDataChanged DataChanged;

        public void StoreString(string key, string value)
        {
            throw new NotSupportedException();
        }

        public string ReceiveString(string key, out ulong timestamp)
        {
            throw new NotSupportedException();
        }
        public void Delete(string key)
        {
            throw new NotSupportedException();
        }

        public void InvokeDataChanged()
        {
            throw new NotSupportedException();
        }
    }
}
