// Namespaces named by using directives (FormFreeVersionWarning.cs, FormWizard2.cs); nothing is used from them.
namespace Kernel { }
namespace Combo { }
namespace Combo.Repository { }
