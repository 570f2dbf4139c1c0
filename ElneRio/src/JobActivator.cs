/*
 * Makes Hangfire resolve every job, whatever its type, as the IFC1Logger held in Caliburn's IoC.
 */
using System;
using Hangfire;
using Caliburn.Micro;
using ZENVERO.BusinessLogic.Services.Interfaces;

namespace ElneRio;

public class JobActivator : Hangfire.JobActivator
{
    public override object ActivateJob(Type type) 
    {
        return IoC.Get<IFC1Logger>();
    }
}
