/*
 * Event signature that receives the new CharFacing after facing changes.
 */
using UnityEngine;

public delegate void FacingChangeEventHandler(CharFacing newFacing);
