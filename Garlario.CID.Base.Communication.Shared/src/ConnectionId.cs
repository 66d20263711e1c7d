using System;

namespace Garlario.CID.Base.Communication.Shared
{
    /// <summary>
    /// Identifies a connected device by port type, manufacturer, product, product id and serial
    /// number; two ids are equal when all five parts are equal.
    /// </summary>
    public class ConnectionId
    {
        private readonly string _portType;
        private readonly string _manufacturer;
        private readonly string _product;
        private readonly string _productId;
        private readonly string _serial;

        public ConnectionId(string portType, string manufacturer, string product, string productId, string serial)
        {
            _portType = portType;
            _manufacturer = manufacturer;
            _product = product;
            _productId = productId;
            _serial = serial;
        }

        public override bool Equals(object obj)
        {
            return obj is ConnectionId other && _portType == other._portType && _manufacturer == other._manufacturer
                   && _product == other._product && _productId == other._productId && _serial == other._serial;
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(_portType, _manufacturer, _product, _productId, _serial);
        }

        public override string ToString()
        {
            return $"{_portType}:{_manufacturer}:{_product}:{_productId}:{_serial}";
        }
    }
}
