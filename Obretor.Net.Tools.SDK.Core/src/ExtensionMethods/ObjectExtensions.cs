namespace Obretor.Net.Tools.SDK.Core.ExtensionMethods
{
    /// <summary>
    /// Raccolta di procedure utili per la gestione della reflection, dei tipi e degli Object
    /// </summary>
    public static class ObjectExtensions
    {

        /// <summary>
        /// Copia tutti gli elementi da un'oggetto ad un'altro. Il tipo di destinazione DEVE AVERE gli stessi elementi di quello di origine
        /// </summary>
        /// <param name="v">Oggetto di origine</param>
        /// <param name="destination">Oggetto di destinazione</param>
        /// <param name="copyProperties">Specificare true per l'elaborazione delle proprietà</param>
        /// <param name="copyFields">Specificare true per l'elaborazione dei campi</param>
        public static void CopyMembersTo(this object v, object destination, bool copyProperties, bool copyFields)
        {
            // The two flags choose independently whether properties and whether fields are copied,
            // so passing false for both leaves the destination unchanged.
            ObjectsUtils.CopyMembers(v, destination, v.GetType(), copyProperties, copyFields);
        }

        /// <summary>
        /// Copia tutte le proprietà da un'oggetto ad un'altro. Il tipo di destinazione DEVE AVERE gli stessi elementi di quello di origine
        /// </summary>
        /// <param name="v">Oggetto di origine</param>
        /// <param name="destination">Oggetto di destinazione</param>
        public static void CopyPropertiesTo(this object v, object destination)
        {
            // Copies only properties; fields are never copied by this overload, so use
            // CopyMembersTo when field values must follow too.
            v.CopyMembersTo(destination, true, false);
        }

    }
}
