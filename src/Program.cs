/*
 * Creates the application, calls addBms, then runs and blocks.
 */
using Allelor.Bms;
using Allelor.Core;

var app = new AllelorAppliction(args);
app.addBms();
app.run();

public partial class Program { }
