/*
 * Sets an AutoCAD system variable for the lifetime of the object and puts the earlier value back
 * on Dispose, so it fits a using block. If reading or setting the variable throws, nothing is
 * restored, and a failed restore is ignored.
 */
using System;
using Autodesk.AutoCAD.ApplicationServices.Core;

namespace ZENVERO.Acad.Utils.Export
{
    public class VariableKeeper : IDisposable
    {
        private readonly string _varName;
        private readonly object? _oriValue;

        public VariableKeeper(string varName, object val)
        {
            _varName = varName;
            try
            {
                _oriValue = Application.GetSystemVariable(varName);
                Application.SetSystemVariable(_varName, val);
            }
            catch (Exception)
            {
                // This also drops a value that was already read when only the set failed, so
                // Dispose will not write it back.
                _oriValue = null;
            }
        }

        public void Dispose()
        {
            if (_oriValue == null)
                return;
            try
            {
                Application.SetSystemVariable(_varName, _oriValue);
            }
            catch (Exception)
            {
            }
        }
    }
}
