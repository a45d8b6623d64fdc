/*
 * Reads and writes typed settings held as SettingItem records. Every read and update has one
 * overload taking an explicit repository and one without it, and updates require TSetting to be a
 * formattable class.
 */
using System;
using System.Collections.Concurrent;

namespace Rhythm.Configuration
{
    public interface ISettingManager
    {
        IRepository<SettingItem> Repository { get; set; }

        void Initialize(IContext context);

        TSetting Get<TSetting>(IContext context);

        TSetting Get<TSetting>(IContext context, IRepository<SettingItem> repos);

        void Update<TSetting>(IContext context, TSetting cfg)
            where TSetting : class, IFormattable;

        void Update<TSetting>(IContext context, TSetting cfg, IRepository<SettingItem> repos)
            where TSetting : class, IFormattable;
    }
}
