/*
 * Declares a no-argument callback type and a contract to add data to a list under an identifier,
 * apply data back, and register or unregister change callbacks.
 */
using System.Collections.Generic;

public delegate void DataInterfaceDelegate();

public interface DataInterface {
    string Identifier();
    void AssembleData(List<object> data);
    void ApplyData(object data);

    void RegisterDataChange(DataInterfaceDelegate callback);
    void UnRegisterDataChange(DataInterfaceDelegate callback);
}
