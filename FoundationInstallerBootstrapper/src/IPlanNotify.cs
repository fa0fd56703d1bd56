/*
 * Raises the Planning event with PlanEventArgs.
 */
using System;

namespace Foundation.Installer.Bootstrapper;

public interface IPlanNotify
{
	event EventHandler<PlanEventArgs> Planning;
}
