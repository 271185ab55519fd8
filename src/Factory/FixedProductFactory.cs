/*
 * Maps a product interface type, or a pair of product interface and choice parameter type, to a
 * creator delegate, and builds products by invoking the delegate registered for that key. Each
 * public factory is a thin wrapper that forwards every call to its own private registry. That
 * registry owns a Hashtable keyed by Type in the fixed case, or by a CreatorRegistryKey pairing
 * two Types in the parametrized case. Registration rejects a key that is already present, so a
 * creator must be unregistered or replaced before another can take its place. Create finds the
 * delegate from the generic arguments alone and throws when none is found.
 */
using System;
using System.Collections;

namespace Microsoft.UltraCam.Core.Managed.Factory
{
    /// <summary>
    /// Holds at most one creator per product interface, keyed by typeof(IProduct), so two
    /// registrations for the same interface collide even when their creators differ.
    /// </summary>
    internal sealed class FixedProductCreatorRegistry
    {
        #region Private Properties

        private Hashtable RegisteredCreators
        {
            get
            {
                return registeredCreators;
            }
        }

        #endregion

        #region Internal Methods

        internal void RegisterCreator<IProduct>(FixedProductFactory.CreatorCallback<IProduct> creator)
        {
            Type productInterface = typeof(IProduct);

            // Contains checks only the key, so a null creator stored earlier still counts as
            // registered and blocks this call.
            if (this.RegisteredCreators.Contains(productInterface))
            {
                throw new ArgumentException("creator delegate for given product interface already registered");
            }

            this.registeredCreators[productInterface] = creator;
        }

        internal void UnregisterCreator<IProduct>()
        {
            // Removing a key that is absent does nothing, so unregistering twice, or before any
            // registration, raises no error.
            this.registeredCreators.Remove(typeof(IProduct));
        }

        internal FixedProductFactory.CreatorCallback<IProduct> GetCreator<IProduct>()
        {
            // The indexer yields null for an absent key, and the as-cast yields null if the stored
            // delegate is not of this exact closed type, so callers get null rather than an
            // exception.
            return this.registeredCreators[typeof(IProduct)] as FixedProductFactory.CreatorCallback<IProduct>;
        }

        #endregion

        #region Fields

        Hashtable registeredCreators = new Hashtable();

        #endregion
    }

    public sealed class FixedProductFactory
    {
        #region Private Properties

        private FixedProductCreatorRegistry CreatorRegistry
        {
            get
            {
                return creatorRegistry;
            }
        }

        #endregion

        #region Public Methods

        public void RegisterProductCreator<IProduct>(CreatorCallback<IProduct> creator)
        {
            this.creatorRegistry.RegisterCreator<IProduct>(creator);
        }

        public void UnregisterProductCreator<IProduct>()
        {
            this.creatorRegistry.UnregisterCreator<IProduct>();            
        }

        public void ReplaceProductCreator<IProduct>(CreatorCallback<IProduct> replaceBy)
        {
            // Unregistering first means the following RegisterCreator call cannot hit the
            // duplicate check, so replacement works whether or not a creator was present.
            this.creatorRegistry.UnregisterCreator<IProduct>();
            this.creatorRegistry.RegisterCreator<IProduct>(replaceBy);
        }

        public IProduct Create<IProduct>()
        {
            CreatorCallback<IProduct> desiredProductCreator = this.CreatorRegistry.GetCreator<IProduct>();

            // This covers both an interface that was never registered and a null creator stored
            // through RegisterProductCreator.
            if (desiredProductCreator == null)
            {
                throw new ArgumentException("no creator for desired product registered");
            }

            // The delegate runs on every call, so whether products are new or shared depends only
            // on what the delegate returns.
            return desiredProductCreator();
        }

        public CreatorCallback<IProduct> GetCreator<IProduct>()
        {
            return this.CreatorRegistry.GetCreator<IProduct>();
        }

        #endregion

        #region Delegates

        public delegate IProduct CreatorCallback<IProduct>();

        #endregion

        #region Fields

        FixedProductCreatorRegistry creatorRegistry = new FixedProductCreatorRegistry();

        #endregion
    }

    /// <summary>
    /// Uses the same registry pattern as the fixed one, but keyed on the pair of product interface
    /// and choice parameter type. One interface can therefore have separate creators per choice
    /// type, for example one for (IProduct, int) and another for (IProduct, string).
    /// </summary>
    internal sealed class ParametrizedProductCreatorRegistry
    {
        #region Private Properties

        private Hashtable RegisteredCreators
        {
            get
            {
                return registeredCreators;
            }
        }

        #endregion

        #region Internal Methods

        internal void RegisterCreator<IProduct, ChoiceParamType>(ParametrizedProductFactory.CreatorCallback<IProduct, ChoiceParamType> creator)
        {
            CreatorRegistryKey key = new CreatorRegistryKey(typeof(IProduct), typeof(ChoiceParamType));

            if (this.RegisteredCreators.Contains(key))
            {
                throw new ArgumentException("creator delegate for given product-interface / value-choice combination already registered");
            }

            this.registeredCreators[key] = creator;
        }

        internal void UnregisterCreator<IProduct, ChoiceParamType>()
        {
            CreatorRegistryKey key = new CreatorRegistryKey(typeof(IProduct), typeof(ChoiceParamType));
            this.registeredCreators.Remove(key);
        }

        internal ParametrizedProductFactory.CreatorCallback<IProduct, ChoiceParamType> GetCreator<IProduct, ChoiceParamType>()
        {
            CreatorRegistryKey key = new CreatorRegistryKey(typeof(IProduct), typeof(ChoiceParamType));
            return this.registeredCreators[key] as ParametrizedProductFactory.CreatorCallback<IProduct, ChoiceParamType>;
        }

        /// <summary>
        /// Hashtable compares keys with Equals and GetHashCode, so these overrides let two
        /// separately constructed keys for the same Type pair find the same entry.
        /// </summary>
        private sealed class CreatorRegistryKey
        {
            #region Public Methods

            public CreatorRegistryKey(Type productInterfaceType, Type choiceParamType)
            {
                this.productInterfaceType = productInterfaceType;
                this.choiceParamType = choiceParamType;
            }

            public override bool Equals(object obj)
            {
                CreatorRegistryKey key = obj as CreatorRegistryKey;
                if (key == null)
                {
                    return false;
                }
                // Both types must match, and their order matters: (A, B) and (B, A) are different
                // keys even though their hash codes are equal.
                return this.productInterfaceType.Equals(key.productInterfaceType) && this.choiceParamType.Equals(key.choiceParamType);
            }

            public override int GetHashCode()
            {
                // The sum is commutative, so swapped pairs share a hash code and only Equals tells
                // them apart.
                return this.productInterfaceType.GetHashCode() + this.choiceParamType.GetHashCode();
            }

            #endregion

            #region Fields

            Type productInterfaceType;

            Type choiceParamType;

            #endregion
        }

        #endregion

        #region Fields

        Hashtable registeredCreators = new Hashtable();

        #endregion
    }

    public sealed class ParametrizedProductFactory
    {
        #region Private Properties

        private ParametrizedProductCreatorRegistry CreatorRegistry
        {
            get
            {
                return creatorRegistry;
            }
        }

        #endregion

        #region Public Methods

        public void RegisterProductCreator<IProduct, ChoiceParamType>(CreatorCallback<IProduct, ChoiceParamType> creator)
        {
            this.creatorRegistry.RegisterCreator<IProduct, ChoiceParamType>(creator);
        }

        public void UnregisterProductCreator<IProduct, ChoiceParamType>()
        {
            this.creatorRegistry.UnregisterCreator<IProduct, ChoiceParamType>();
        }

        public void ReplaceProductCreator<IProduct, ChoiceParamType>(CreatorCallback<IProduct, ChoiceParamType> replaceBy)
        {
            this.creatorRegistry.UnregisterCreator<IProduct, ChoiceParamType>();
            this.creatorRegistry.RegisterCreator<IProduct, ChoiceParamType>(replaceBy);
        }

        public IProduct Create<IProduct, ChoiceParamType>(ChoiceParamType choiceParam)
        {
            CreatorCallback<IProduct, ChoiceParamType> desiredProductCreator = this.CreatorRegistry.GetCreator<IProduct, ChoiceParamType>();

            if (desiredProductCreator == null)
            {
                throw new ArgumentException("no creator for desired product with given choice registered");
            }

            // choiceParam is passed straight to the creator; its static type, not its value,
            // decides which creator runs.
            return desiredProductCreator(choiceParam);
        }

        public CreatorCallback<IProduct, ChoiceParamType> GetCreator<IProduct, ChoiceParamType>()
        {
            return this.CreatorRegistry.GetCreator<IProduct, ChoiceParamType>();
        }

        #endregion

        #region Delegates

        /// <summary>
        /// clientCriterion receives the value that was passed to Create.
        /// </summary>
        public delegate IProduct CreatorCallback<IProduct, ChoiceParamType>(ChoiceParamType clientCriterion);

        #endregion

        #region Fields

        ParametrizedProductCreatorRegistry creatorRegistry = new ParametrizedProductCreatorRegistry();

        #endregion
    }
}
