/*
 * Declares two enums: one with two file extensions written without a dot, one with a Normal status
 * and four problem statuses.
 */
using Autodesk.Revit.Addin.MacroManagerUI.Analytic;
using Autodesk.Revit.Addin.MacroManagerUI.Dialog;
using Autodesk.Revit.Addin.MacroManagerUI.Utilities;
using Autodesk.Revit.Addin.MacroManagerUI.ViewModel.Enums;
using Autodesk.Revit.DB.Macros;
using System.Runtime.CompilerServices;
using System.Windows;

namespace Autodesk.Revit.Addin.MacroManagerUI.ViewModel;

enum FileExtension
{
    exe,
    cmd
}

/// <summary>
/// Normal is listed first, so it is the default value of zero.
/// </summary>
enum UserInputStatus
{
    Normal,
    NameTooLong,
    InvalidIdentifier,
    DuplicatedName,
    DuplicatedFolder
}
