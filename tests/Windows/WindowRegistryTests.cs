/*
 * Checks that GetWindow returns an instance of exactly the right type for every window type the
 * game's code passes as a type argument to a generic WindowManager method. The set is built by
 * scanning the method bodies of every type in WindowManager's module for generic calls, so no list
 * has to be kept by hand.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Game.Tests.Support;
using Game.UI.Windows;
using Game.UI.Windows.Interfaces;
using Xunit;

namespace Game.Tests.Windows
{
    public class WindowRegistryTests
    {
        /// <summary>Every window type named in a call of WindowManager.Show/Hide/GetWindow anywhere in the game's code.</summary>
        private static HashSet<Type> WindowsTheCodeAsksFor()
        {
            var asked = new HashSet<Type>();
            Module module = typeof(WindowManager).Module;
            foreach (Type type in module.GetTypes())
            foreach (MethodBase method in type.GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static | BindingFlags.DeclaredOnly)
                         .Cast<MethodBase>().Concat(type.GetConstructors(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static)))
            {
                byte[] il = method.GetMethodBody()?.GetILAsByteArray();
                // The bound i + 4 < Length keeps the four token bytes after the opcode inside the
                // array; bodies with no IL come back null and are skipped.
                for (int i = 0; il != null && i + 4 < il.Length; i++)
                {
                    // call / callvirt followed by a MethodSpec token (table 0x2B): a generic method instance.
                    if ((il[i] != 0x28 && il[i] != 0x6F) || il[i + 4] != 0x2B) continue;
                    MethodBase called;
                    try
                    {
                        // The scanning type's and method's generic arguments are passed so tokens
                        // that refer to their type parameters can resolve. The scan moves one byte
                        // at a time, so a match can fall inside another operand, and tokens that
                        // fail to resolve are skipped.
                        called = module.ResolveMethod(BitConverter.ToInt32(il, i + 1),
                            type.IsGenericType ? type.GetGenericArguments() : null,
                            method.IsGenericMethod ? method.GetGenericArguments() : null);
                    }
                    catch (ArgumentException)
                    {
                        continue;
                    }
                    if (called.DeclaringType == typeof(WindowManager) && called.IsGenericMethod)
                        asked.UnionWith(called.GetGenericArguments().Where(t => !t.IsGenericParameter));
                }
            }
            return asked;
        }

        [Fact]
        public void EveryWindowTheCodeShowsOrHides_IsRegisteredAsExactlyThatType()
        {
            using var game = new GameHost();
            var windows = game.Resolve<WindowManager>();
            HashSet<Type> asked = WindowsTheCodeAsksFor();
            // Guards the scan itself: a window known to be shown must be among those found.
            Assert.Contains(typeof(Game.UI.Windows.PremiumMarketWindow.PremiumMarketWindow), asked);

            MethodInfo getWindow = typeof(WindowManager).GetMethod(nameof(WindowManager.GetWindow));
            var missing = new List<string>();
            foreach (Type window in asked)
            {
                try
                {
                    // A call that returns another type or throws is recorded rather than failing
                    // at once, so one run lists every bad registration.
                    object found = getWindow.MakeGenericMethod(window).Invoke(windows, null);
                    if (found.GetType() != window) missing.Add(window.Name + " (answered by " + found.GetType().Name + ")");
                }
                catch (TargetInvocationException)
                {
                    missing.Add(window.Name);
                }
            }
            Assert.Empty(missing);
        }
    }
}
