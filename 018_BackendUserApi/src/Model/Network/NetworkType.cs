// ReSharper disable ArrangeNamespaceBody

namespace Backend.UserApi.Model.Network
{
    public enum NetworkType
    {
        Wifi        = 0,
        WWan        = 1 << 0,
        Lan         = 1 << 1,
        /// <summary>
        /// All is 3 (WWan | Lan); Wifi is 0, so no flag test detects it.
        /// </summary>
        All         = WWan | Lan
    }
}
