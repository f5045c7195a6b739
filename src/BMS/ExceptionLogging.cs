/*
 * Exception-collection handler that only writes the exception text to the console and then returns
 * an already completed task.
 */
using Allelor.Component.ExceptionCollection;
using Microsoft.AspNetCore.Mvc;
using System;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;

namespace Allelor.Bms
{
    public class ExceptionLogging : IAllelorExceptionCollectionHandler
    {
        public Task handler(AllelorExceptionContext context)
        {
            Console.WriteLine("在这里记录错误日志:"+context.exception.ToString());


            return Task.CompletedTask;

        }
    }
}
