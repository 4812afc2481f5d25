/*
 * Wraps a single EmissionUnit in the generic item view and adds no members.
 */
using System.ComponentModel.DataAnnotations;
using Eltatra.Models;

namespace Eltatra.ViewModels {
    public class EmissionUnitDetailView : ItemView<EmissionUnit> {
        
    }
}
