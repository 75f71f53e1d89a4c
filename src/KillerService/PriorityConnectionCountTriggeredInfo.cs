/*
 * Value objects describing activity rules and their service actions. Outside the assembly each
 * object is reached only through a static factory and an interface, because the implementing
 * classes and their constructors are internal. Each factory passes its arguments straight to the
 * constructor, which stores them without checks. So nulls, negative or equal port counts, and any
 * ServiceState value come back from the getters exactly as they were given.
 */
using KillerNetworkServiceLib;

namespace KillerService
{
    public class PriorityConnectionCountTriggeredInfoFactory
    {
        /// <summary>
        /// Public entry point for naming an activity rule: the priority whose connection count
        /// moves from iPreviousPortCount to iCurrentPortCount.
        /// </summary>
        public static IPriorityConnectionCountTriggeredInfo CreatePriorityConnectionCountTriggeredInfo(int iPriority, int iCurrentPortCount, int iPreviousPortCount)
        {
            return new PriorityConnectionCountTriggeredInfo(iPriority, iCurrentPortCount, iPreviousPortCount);
        }
    }

    public interface IPriorityConnectionCountTriggeredInfo
    {
        int Priority { get; }
        int CurrentPortCount { get; }
        int PreviousPortCount { get; }
    }

    /// <summary>
    /// The private setters mean nothing outside this class can change the three values once the
    /// object is built. No equality is overridden, so two instances holding the same numbers are
    /// still distinct objects.
    /// </summary>
    internal class PriorityConnectionCountTriggeredInfo : IPriorityConnectionCountTriggeredInfo
    {
        public int Priority { get; private set; }
        public int CurrentPortCount { get; private set; }
        public int PreviousPortCount { get; private set; }

        internal PriorityConnectionCountTriggeredInfo(int iPriority, int iCurrentPortCount, int iPreviousPortCount)
        {
            Priority = iPriority;
            CurrentPortCount = iCurrentPortCount;
            PreviousPortCount = iPreviousPortCount;
        }
    }

    public class ServiceActionInfoFactory
    {
        public static IServiceActionInfo CreateServiceActionInfo(string strName, ServiceState eServiceState, bool bWait)
        {
            return new ServiceActionInfo(strName, eServiceState, bWait);
        }
    }

    /// <summary>
    /// One action of an activity rule: bring the named Windows service into a state, waiting for
    /// it or not.
    /// </summary>
    public interface IServiceActionInfo
    {
        string Name { get; }
        ServiceState ServiceState { get; }
        bool Wait { get; }
    }

    /// <summary>
    /// Name is kept exactly as given, so a null or empty service name is not rejected here.
    /// </summary>
    internal class ServiceActionInfo : IServiceActionInfo
    {
        public string Name { get; private set; }
        public ServiceState ServiceState { get; private set; }
        public bool Wait { get; private set; }

        internal ServiceActionInfo(string strName, ServiceState eServiceState, bool bWait)
        {
            Name = strName;
            ServiceState = eServiceState;
            Wait = bWait;
        }
    }
}
