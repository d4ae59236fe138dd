/*
 * Moves module-module-assessment records between the entity layer and callers as a tree whose
 * levels alternate between two node types. ModuleModuleAssessmentDTO holds children of type
 * ModuleModuleAssessmentAltDTO, and those in turn hold ModuleModuleAssessmentDTO children. Both
 * node types get their scalar fields and survey list from ModuleModuleAssessmentBaseDTO. The copy
 * constructors walk the tree from the top down: the base part copies scalars and reuses the source
 * survey list, and each child list is rebuilt with new nodes of the opposite type.
 * ToModuleModuleAssessmentEntity walks the same tree and turns every node and survey into entity
 * objects. Every assessment-node constructor sets Assessment to null, and the entity conversion
 * never writes it.
 */
using TelviVo.DataModel.Entities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TelviVo.DataModel.TransferObjects
{
    /// <summary>
    /// Holds the fields shared by both tree node types. ModuleModuleId and
    /// ParentModuleModuleAssessmentId are nullable, so a node can exist without either id.
    /// </summary>
    public class ModuleModuleAssessmentBaseDTO
    {
        public int ModuleModuleAssessmentId { get; set; }

        public Guid ModuleModuleAssessmentGuid { get; set; }

        public int AssessmentId { get; set; }

        public int ModuleId { get; set; }

        public int? ModuleModuleId { get; set; }

        public int? ParentModuleModuleAssessmentId { get; set; }

        public int Generation { get; set; }

        public DateTimeOffset Created { get; set; }

        public DateTimeOffset Modified { get; set; }

        public int CreatedByUserId { get; set; }

        public int LastModifiedByUserId { get; set; }

        /// <summary>
        /// No constructor here copies this, and ToModuleModuleAssessmentEntity does not write it.
        /// It only holds a value after a caller assigns one.
        /// </summary>
        public AssessmentBaseDTO Assessment { get; set; }

        public IList<ModuleModuleAssessmentSurveyDTO> ModuleModuleAssessmentSurveys { get; set; }

        /// <summary>
        /// The survey list starts empty, so converting a fresh node produces an empty survey list
        /// on the entity rather than skipping it.
        /// </summary>
        public ModuleModuleAssessmentBaseDTO()
        {
            ModuleModuleAssessmentSurveys = new List<ModuleModuleAssessmentSurveyDTO>();
            Assessment = null;
        }

        /// <summary>
        /// Both derived types inherit from this class, so either one can be passed in. Their copy
        /// constructors call this to fill the shared scalars before they rebuild their own child
        /// lists.
        /// </summary>
        public ModuleModuleAssessmentBaseDTO(ModuleModuleAssessmentBaseDTO entity)
        {
            ModuleModuleAssessmentId = entity.ModuleModuleAssessmentId;
            ModuleModuleAssessmentGuid = entity.ModuleModuleAssessmentGuid;
            AssessmentId = entity.AssessmentId;
            ModuleId = entity.ModuleId;
            ModuleModuleId = entity.ModuleModuleId;
            ParentModuleModuleAssessmentId = entity.ParentModuleModuleAssessmentId;
            Generation = entity.Generation;
            Created = entity.Created;
            Modified = entity.Modified;
            CreatedByUserId = entity.CreatedByUserId;
            LastModifiedByUserId = entity.LastModifiedByUserId;

            // This assigns the same list instance, not a copy. A survey added to or removed from
            // the copy's list also shows up in the source's list.
            ModuleModuleAssessmentSurveys = entity.ModuleModuleAssessmentSurveys;
            Assessment = null;
        }
    }

    /// <summary>
    /// Tree node for even levels. Its children are always ModuleModuleAssessmentAltDTO nodes.
    /// </summary>
    public class ModuleModuleAssessmentDTO : ModuleModuleAssessmentBaseDTO
    {
        public IList<ModuleModuleAssessmentAltDTO> ModuleModuleAssessmentChildren { get; set; }

        public ModuleModuleAssessmentDTO()
        {
            ModuleModuleAssessmentChildren = new List<ModuleModuleAssessmentAltDTO>();
            Assessment = null;
        }

        /// <summary>
        /// Builds the entity for this node and, recursively, for its whole subtree. For example, a
        /// root with 2 Alt children that each hold 1 DTO grandchild runs this method 5 times and
        /// returns one entity with 2 children, each with 1 child.
        /// </summary>
        public ModuleModuleAssessment ToModuleModuleAssessmentEntity()
        {
            var entity = new ModuleModuleAssessment
            {
                ModuleModuleAssessmentId = this.ModuleModuleAssessmentId,
                ModuleModuleAssessmentGuid = this.ModuleModuleAssessmentGuid,
                AssessmentId = this.AssessmentId,
                ModuleId = this.ModuleId,
                ModuleModuleId = this.ModuleModuleId,
                ParentModuleModuleAssessmentId = this.ParentModuleModuleAssessmentId,
                Generation = this.Generation,
                Created = this.Created,
                Modified = this.Modified,
                CreatedByUserId = this.CreatedByUserId,
                LastModifiedByUserId = this.LastModifiedByUserId,
            };

            // A null child list leaves the entity's children as the entity class sets them. An
            // empty list gives the entity an empty list.
            if (ModuleModuleAssessmentChildren != null)
            {
                // This calls the Alt node's own conversion, which calls back into this type for
                // the next level down.
                entity.ModuleModuleAssessmentChildren = ModuleModuleAssessmentChildren.Select(mma => mma.ToModuleModuleAssessmentEntity()).ToList();
            }

            if (ModuleModuleAssessmentSurveys != null)
            {
                // Each survey is converted on its own by ToModuleAssessmentSurveyEntity. Survey
                // DTOs hold no nested objects, so the recursion stops there.
                entity.ModuleModuleAssessmentSurveys = ModuleModuleAssessmentSurveys.Select(mmas => mmas.ToModuleAssessmentSurveyEntity()).ToList();
            }

            return entity;
        }

        /// <summary>
        /// Deep-copies the child tree: every descendant becomes a new node, while the survey lists
        /// at each level stay shared with the source through the base constructor.
        /// </summary>
        public ModuleModuleAssessmentDTO(ModuleModuleAssessmentDTO entity) : base(entity)
        {
            ModuleModuleAssessmentChildren = new List<ModuleModuleAssessmentAltDTO>();
            Assessment = null;

            // If the source's child list is null or empty, the copy keeps the new empty list
            // created above.
            if (entity.ModuleModuleAssessmentChildren != null && entity.ModuleModuleAssessmentChildren.Any())
            {
                foreach (var mma in entity.ModuleModuleAssessmentChildren)
                {
                    // Uses the AltDTO(AltDTO) constructor, which copies that child's DTO children
                    // in turn, so the copy recurses to the leaves.
                    this.ModuleModuleAssessmentChildren.Add(new ModuleModuleAssessmentAltDTO(mma));
                }
            }
        }

        /// <summary>
        /// Turns an Alt node into a DTO node. The source's DTO children are each wrapped through
        /// the AltDTO(DTO) constructor, so the levels keep alternating in the result.
        /// </summary>
        public ModuleModuleAssessmentDTO(ModuleModuleAssessmentAltDTO entity) : base(entity)
        {
            ModuleModuleAssessmentChildren = new List<ModuleModuleAssessmentAltDTO>();
            Assessment = null;

            if (entity.ModuleModuleAssessmentChildren != null && entity.ModuleModuleAssessmentChildren.Any())
            {
                foreach (var mma in entity.ModuleModuleAssessmentChildren)
                {
                    this.ModuleModuleAssessmentChildren.Add(new ModuleModuleAssessmentAltDTO(mma));
                }
            }
        }
    }

    /// <summary>
    /// Tree node for odd levels. Its children are always ModuleModuleAssessmentDTO nodes, which
    /// mirrors ModuleModuleAssessmentDTO.
    /// </summary>
    public class ModuleModuleAssessmentAltDTO : ModuleModuleAssessmentBaseDTO
    {
        public IList<ModuleModuleAssessmentDTO> ModuleModuleAssessmentChildren { get; set; }

        public ModuleModuleAssessmentAltDTO()
        {
            ModuleModuleAssessmentChildren = new List<ModuleModuleAssessmentDTO>();
            Assessment = null;
        }

        /// <summary>
        /// Deep-copies an Alt node. Each DTO child is copied through the DTO(DTO) constructor,
        /// which recurses back into this type for the next level.
        /// </summary>
        public ModuleModuleAssessmentAltDTO(ModuleModuleAssessmentAltDTO entity) : base(entity)
        {
            ModuleModuleAssessmentChildren = new List<ModuleModuleAssessmentDTO>();
            Assessment = null;

            if (entity.ModuleModuleAssessmentChildren != null && entity.ModuleModuleAssessmentChildren.Any())
            {
                foreach (var mma in entity.ModuleModuleAssessmentChildren)
                {
                    this.ModuleModuleAssessmentChildren.Add(new ModuleModuleAssessmentDTO(mma));
                }
            }
        }

        /// <summary>
        /// Turns a DTO node into an Alt node. The source's Alt children are each wrapped through
        /// the DTO(AltDTO) constructor, keeping the alternation.
        /// </summary>
        public ModuleModuleAssessmentAltDTO(ModuleModuleAssessmentDTO entity) : base(entity)
        {
            ModuleModuleAssessmentChildren = new List<ModuleModuleAssessmentDTO>();
            Assessment = null;

            if (entity.ModuleModuleAssessmentChildren != null && entity.ModuleModuleAssessmentChildren.Any())
            {
                foreach (var mma in entity.ModuleModuleAssessmentChildren)
                {
                    this.ModuleModuleAssessmentChildren.Add(new ModuleModuleAssessmentDTO(mma));
                }
            }
        }

        /// <summary>
        /// Same mapping as the DTO node's conversion. Here the children are DTO nodes, so the
        /// recursion alternates between the two methods until it reaches nodes with empty child
        /// lists.
        /// </summary>
        public ModuleModuleAssessment ToModuleModuleAssessmentEntity()
        {
            var entity = new ModuleModuleAssessment
            {
                ModuleModuleAssessmentId = this.ModuleModuleAssessmentId,
                ModuleModuleAssessmentGuid = this.ModuleModuleAssessmentGuid,
                AssessmentId = this.AssessmentId,
                ModuleId = this.ModuleId,
                ModuleModuleId = this.ModuleModuleId,
                ParentModuleModuleAssessmentId = this.ParentModuleModuleAssessmentId,
                Generation = this.Generation,
                Created = this.Created,
                Modified = this.Modified,
                CreatedByUserId = this.CreatedByUserId,
                LastModifiedByUserId = this.LastModifiedByUserId,
            };

            if (ModuleModuleAssessmentChildren != null)
            {
                entity.ModuleModuleAssessmentChildren = ModuleModuleAssessmentChildren.Select(mma => mma.ToModuleModuleAssessmentEntity()).ToList();
            }

            if (ModuleModuleAssessmentSurveys != null)
            {
                entity.ModuleModuleAssessmentSurveys = ModuleModuleAssessmentSurveys.Select(mmas => mmas.ToModuleAssessmentSurveyEntity()).ToList();
            }

            return entity;
        }

    }

    /// <summary>
    /// A flat link between one assessment node and one survey. It has no children and no navigation
    /// objects.
    /// </summary>
    public class ModuleModuleAssessmentSurveyDTO
    {
        public int ModuleModuleAssessmentSurveyId { get; set; }

        public Guid ModuleModuleAssessmentSurveyGuid { get; set; }

        public int SurveyId { get; set; }

        public int ModuleModuleAssessmentId { get; set; }

        public DateTimeOffset Created { get; set; }

        public DateTimeOffset Modified { get; set; }

        public int CreatedByUserId { get; set; }

        public int LastModifiedByUserId { get; set; }

        public ModuleModuleAssessmentSurveyDTO()
        {

        }

        /// <summary>
        /// Copies all eight fields straight across. ModuleModuleAssessmentId is taken as stored and
        /// is not checked against the owning node.
        /// </summary>
        public ModuleModuleAssessmentSurvey ToModuleAssessmentSurveyEntity()
        {
            return new ModuleModuleAssessmentSurvey
            {
                ModuleModuleAssessmentSurveyId = ModuleModuleAssessmentSurveyId,
                ModuleModuleAssessmentSurveyGuid = ModuleModuleAssessmentSurveyGuid,
                ModuleModuleAssessmentId = ModuleModuleAssessmentId,
                SurveyId = SurveyId,
                Created = Created,
                Modified = Modified,
                CreatedByUserId = CreatedByUserId,
                LastModifiedByUserId = LastModifiedByUserId
            };
        }
    }
}
