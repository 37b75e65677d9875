using System.Runtime.InteropServices;

// WebApiApplication.Application_Start reads the assembly's Guid.
[assembly: Guid("3f1d6a52-8c1e-4f0b-9a57-2d6c41e0b7a3")]
