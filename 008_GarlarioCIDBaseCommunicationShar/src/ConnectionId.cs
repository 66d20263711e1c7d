using System;

namespace Garlario.CID.Base.Communication.Shared
{
    /// <summary>
    /// Identifies a connected device by port type, manufacturer, product, product id and serial
    /// number; two ids are equal when all five parts are equal.
    /// </summary>
    public class ConnectionId : IEquatable<ConnectionId>
    {
        public ConnectionId(string portType, string manufacturer, string product, string productId, string serial)
        {
            PortType = portType;
            Manufacturer = manufacturer;
            Product = product;
            ProductId = productId;
            Serial = serial;
        }

        public string PortType { get; }

        public string Manufacturer { get; }

        public string Product { get; }

        public string ProductId { get; }

        public string Serial { get; }

        public bool Equals(ConnectionId other)
        {
            return other != null && PortType == other.PortType && Manufacturer == other.Manufacturer && Product == other.Product
                   && ProductId == other.ProductId && Serial == other.Serial;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as ConnectionId);
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(PortType, Manufacturer, Product, ProductId, Serial);
        }

        public override string ToString()
        {
            return $"{PortType}:{Manufacturer}:{Product}:{ProductId}:{Serial}";
        }
    }
}
