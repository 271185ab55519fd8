using System.Collections.Generic;

namespace Microsoft.UltraCam.Core.Managed.SystemInformation
{
    /// <summary>
    /// Identity and hardware details of the host computer.
    /// </summary>
    public interface IComputerInformation
    {
        /// <summary>
        /// Gets the username. 
        /// 
        /// </summary>
        string UserName { get; }

        /// <summary>
        /// Gets the computer name.
        /// 
        /// </summary>
        string ComputerName { get; }

        /// <summary>
        /// Gets the domain.
        /// 
        /// </summary>
        string Domain { get; }

        /// <summary>
        /// Gets the workgroup.
        /// 
        /// </summary>
        string Workgroup { get; }

        /// <summary>
        /// Gets a value indicating whether the computer is part of a domain.
        /// 
        /// </summary>
        bool IsPartOfDomain { get; }

        /// <summary>
        /// Gets a value indicating whether the number of cores returned is pseudo (hyperthreading) or actual.
        /// 
        /// </summary>
        bool IsPseudoNumberOfCores { get; }

        /// <summary>
        /// Gets the manufacturer.
        /// 
        /// </summary>
        string Manufacturer { get; }

        /// <summary>
        /// Gets the model.
        /// 
        /// </summary>
        string Model { get; }

        /// <summary>
        /// Gets the number of cores.
        /// 
        /// </summary>
		uint NumberOfCores { get; }

        /// <summary>
        /// Gets a list of processors.
        /// 
        /// </summary>
        IEnumerable<IInfoProcessor> Processors { get; }

        /// <summary>
        /// Gets the type of the system.
        /// 
        /// </summary>
        string SystemType { get; }
    }
}
