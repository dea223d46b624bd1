// Stand-in for Unity IAP's Product and its definition, metadata, collection and purchase event.
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public class ProductDefinition
    {
        public string id { get; private set; }
        public ProductType type { get; private set; }

        internal ProductDefinition(string id, ProductType type) { this.id = id; this.type = type; }
    }

    public class ProductMetadata
    {
        /// <summary>The price as the store shows it, with its currency sign.</summary>
        public string localizedPriceString { get; private set; }

        internal ProductMetadata(string price) { localizedPriceString = price; }
    }

    public class Product
    {
        public ProductDefinition definition { get; private set; }
        public ProductMetadata metadata { get; private set; }
        /// <summary>The store's JSON receipt of the last purchase, null before one.</summary>
        public string receipt { get; internal set; }
        public string transactionID { get; internal set; }

        internal Product(ProductDefinition definition, string price) { this.definition = definition; metadata = new ProductMetadata(price); }
    }

    public class ProductCollection
    {
        private readonly List<Product> m_products;

        internal ProductCollection(List<Product> products) { m_products = products; }

        /// <summary>The product with this store id, or null.</summary>
        public Product WithID(string id) { return m_products.Find(p => p.definition.id == id); }
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; private set; }

        internal PurchaseEventArgs(Product product) { purchasedProduct = product; }
    }
}
