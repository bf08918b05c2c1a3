/*
 * Demo controller whose only action always throws, so the class-level attribute mails a report of
 * that error.
 */
using System;
using System.Web.Mvc;
using MVCEHS;

namespace Example.Controllers
{
    [EmailUnexpectedError(Subject = "Example site error")]
    public class HomeController : Controller
    {
        public ActionResult Index(string id)
        {
            throw new InvalidOperationException("Order " + id + " could not be loaded.");
        }
    }
}
