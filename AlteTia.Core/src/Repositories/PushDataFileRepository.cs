/*
 * Stores push messages as one JSON file: every read deserializes the whole file, and every change
 * writes the whole list back and then publishes a PushDataChanged event through the MvvmCross
 * messenger. Nothing is cached, so each call sees the current file contents.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MvvmCross.Plugin.Messenger;
using Newtonsoft.Json;
using AlteTia.Core.Model.Data;
using AlteTia.Core.Model.Messages;

namespace AlteTia.Core.Repositories
{
    /// <summary>
    /// Keeps the push messages as a JSON array in the app's data folder; ModifyData adds or
    /// replaces by ID.
    /// </summary>
    public class PushDataFileRepository : IPushDataFileRepository
    {
        private readonly IMvxMessenger _messenger;

        private static string FilePath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "push_data.json");

        public PushDataFileRepository(IMvxMessenger messenger)
        {
            _messenger = messenger;
        }

        public IEnumerable<PushData> GetAll()
        {
            // A missing file counts as no messages.
            return File.Exists(FilePath) ? JsonConvert.DeserializeObject<List<PushData>>(File.ReadAllText(FilePath)) : new List<PushData>();
        }

        public int Count() => GetAll().Count();

        /// <summary>
        /// The stored entry with the same ID is dropped and the new one appended, so it moves to
        /// the end: IDs [1,2,3] modified with 2 become [1,3,2].
        /// </summary>
        public void ModifyData(PushData data) => Store(GetAll().Where(d => d.ID != data.ID).Append(data));

        /// <summary>
        /// Removing an ID that isn't stored still rewrites the file and publishes the event.
        /// </summary>
        public void RemoveData(PushData data) => Store(GetAll().Where(d => d.ID != data.ID));

        private void Store(IEnumerable<PushData> data)
        {
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(data));
            // Published after the write, so subscribers calling GetAll read the new contents.
            _messenger.Publish(new AppEvent(this, AppEvent.OccuredEvent.PushDataChanged));
        }
    }
}
