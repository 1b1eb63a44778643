// Stand-in for the Marshal calls of the host (namespace fub): forwards to System.Runtime.InteropServices.Marshal; releasing an object that is not a COM object (the DOM stand-in's) does nothing.
using System;
using IM = System.Runtime.InteropServices.Marshal;

namespace fub
{
    public static class Marshal
    {
        public static int ReleaseComObject(object o) { return IM.IsComObject(o) ? IM.ReleaseComObject(o) : 0; }
        public static int FinalReleaseComObject(object o) { return IM.IsComObject(o) ? IM.FinalReleaseComObject(o) : 0; }
        public static int SizeOf(object structure) { return IM.SizeOf(structure); }
        public static int SizeOf(Type t) { return IM.SizeOf(t); }
        public static IntPtr AllocHGlobal(int cb) { return IM.AllocHGlobal(cb); }
        public static void FreeHGlobal(IntPtr hglobal) { IM.FreeHGlobal(hglobal); }
        public static void StructureToPtr(object structure, IntPtr ptr, bool fDeleteOld) { IM.StructureToPtr(structure, ptr, fDeleteOld); }
        public static IntPtr GetIUnknownForObject(object o) { return IM.GetIUnknownForObject(o); }
        public static int Release(IntPtr pUnk) { return IM.Release(pUnk); }
    }
}
