/*
 * Creates the per-context culture value: a fixed culture when DisabledWithDefaultCulture is set,
 * otherwise a CultureLazyValue that reads the request.
 */
using Rhythm.Core;
using System;

namespace Rhythm.Globalization
{
    public class CultureLazyValueFactory : LazyValueFactoryBase<Culture>
    {
        private LocalizationManager localizationManager;
        private Type globalLocalizationType;
        public CultureLazyValueFactory(LocalizationManager localizationManager, Type globalLocalizationType)
        {
            if (localizationManager == null)
            {
                throw new ArgumentNullException("localizationManager");
            }
            if (globalLocalizationType == null)
            {
                throw new ArgumentNullException("globalLocalizationType");
            }
            this.LocalizationManager = localizationManager;
            this.globalLocalizationType = globalLocalizationType;
        }

        /// <summary>
        /// When this is non-null, request parsing is skipped and every context receives this
        /// culture in a ConstantLazyValue that may still be overwritten.
        /// </summary>
        public Culture DisabledWithDefaultCulture
        {
            get;
            set;
        }
        /// <summary>
        /// The constructor rejects null but this setter does not. Create reads the field at call
        /// time, so a replaced manager affects only values created afterwards.
        /// </summary>
        public LocalizationManager LocalizationManager
        {
            get
            {
                return localizationManager;
            }
            set
            {
                localizationManager = value;
            }
        }

        public override ILazyValue<Culture> Create(IContext context)
        {
            var defaultCulture = this.DisabledWithDefaultCulture;
            if (defaultCulture != null)
            {
                return new ConstantLazyValue<Culture>(defaultCulture, allowSet: true);
            }
            return new CultureLazyValue(context, localizationManager, globalLocalizationType);
        }

        /// <summary>
        /// Never reuses an existing value: each call builds a new one through Create and reports it
        /// as created.
        /// </summary>
        public override bool TryGetOrCreate(IContext context, out ILazyValue<Culture> value)
        {
            value = this.Create(context);
            return TryGetOrCreateResult.Created;
        }
    }
}
