// Stand-in for the COM registry of Windows: records the [ProgId] classes of an assembly and answers
// Type.GetTypeFromProgID from that record, null for an unknown ProgId.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.InteropServices;
using HarmonyLib;

namespace ScriptEditorStandIn
{
    public static class ComRegistry
    {
        private static readonly Dictionary<string, Type> m_Classes = new Dictionary<string, Type>();
        private static Harmony m_Harmony;

        public static void Register(Assembly assembly)
        {
            lock (m_Classes)
            {
                if (m_Harmony == null)
                {
                    m_Harmony = new Harmony("ScriptEditorStandIn.ComRegistry");
                    m_Harmony.Patch(AccessTools.Method(typeof(Type), "GetTypeFromProgID", new[] { typeof(string) }),
                        new HarmonyMethod(typeof(ComRegistry), "GetTypeFromProgID"));
                }
                foreach (Type type in assembly.GetTypes())
                {
                    ProgIdAttribute progId = type.GetCustomAttribute<ProgIdAttribute>();
                    if (progId != null) m_Classes[progId.Value] = type;
                }
            }
        }

        private static bool GetTypeFromProgID(string __0, ref Type __result)
        {
            lock (m_Classes)
            {
                m_Classes.TryGetValue(__0, out __result);
            }
            // Returning false makes Harmony skip the real GetTypeFromProgID, so only ProgIds
            // registered here resolve, not those in the Windows registry.
            return false;
        }
    }
}
