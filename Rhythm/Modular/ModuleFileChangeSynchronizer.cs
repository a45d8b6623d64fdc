/*
 * Directory synchronizer over the module's bin directory and the given dependency directory,
 * limited to "*.dll". It filters change events for referenced files so that a file whose content
 * hash has not changed is not passed to the base handling.
 */
using Rhythm.IO;
using System;
using System.IO;

namespace Rhythm.Modular
{
    sealed class ModuleFileChangeSynchronizer : DirectoryFileSynchronizer
    {
        readonly ModuleInfo module;
        public ModuleFileChangeSynchronizer(ModuleInfo module, DirectoryInfo dependencyBaseDir) :
           base(module.BinDirectory, dependencyBaseDir, "*.dll")
        {
            if (module is null)
                throw new ArgumentNullException(nameof(module));
            this.module = module;
 
        }

        FileHashComparer comp;

        protected override void OnChanged(object sender, FileSystemEventArgs e)
        {
            try
            {
                if (this.module.SetupInformation.ReferencedFiles.TryGet(e.FullPath, out var file))
                {
                    // For a referenced file, the stored hash is compared with a fresh one in a
                    // continuation, and the event is forwarded only on a mismatch. The method
                    // returns without waiting for that check.
                    file.GetMD5CodeAsync().ContinueWith(md5 =>
                    {
                        if (md5.Result != FileUtility.GetMD5Code(e.FullPath))
                            base.OnChanged(sender, e);
                    });

                    return;
                }
            }
            catch (Exception)
            {

            }
            // Files not found among the references, and failures in the lookup, go straight to the
            // base handling.
            base.OnChanged(sender, e);
        }
    }
}
