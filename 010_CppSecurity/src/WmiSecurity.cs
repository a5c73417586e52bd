/*
 * Declares a public class whose only constructor takes no arguments and sets nothing.
 */
using System.Management;
using System.Management.Instrumentation;

namespace CppSecurity
{
    public class WmiSecurity
    {
        public WmiSecurity()
        {
           
        }
    }
};
