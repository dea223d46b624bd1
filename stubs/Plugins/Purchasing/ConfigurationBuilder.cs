// Stand-in for Unity IAP's ConfigurationBuilder and StandardPurchasingModule: the list of products to sell.
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public class StandardPurchasingModule
    {
        private static readonly StandardPurchasingModule m_instance = new StandardPurchasingModule();

        /// <summary>The one purchasing module (the stand-in store).</summary>
        public static StandardPurchasingModule Instance() { return m_instance; }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> m_products = new List<ProductDefinition>();

        /// <summary>A builder for the given module.</summary>
        public static ConfigurationBuilder Instance(StandardPurchasingModule module) { return new ConfigurationBuilder(); }

        /// <summary>Adds a product by store id, once.</summary>
        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            if (!m_products.Exists(p => p.id == id)) { m_products.Add(new ProductDefinition(id, type)); }
            return this;
        }
    }
}
