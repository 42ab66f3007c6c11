using UnityEngine;

/// <summary>
/// Holds the life-vest idle pose until removed; all work is in Start and SafelyDestroy.
/// </summary>
public class IdleWithLifeVestBehavior : ElevaidBehavior 
{
    private Animator animator;

    // Use this for initialization
    private void Start()
    {
        animator = GetComponent<Animator>();
        animator.enabled = true;
        animator.SetBool("IdleWithLifeVest", true);
    }

    // Update is called once per frame
    private void Update()
    {
    }

    public override void SafelyDestroy()
    {
        animator.SetBool("IdleWithLifeVest", false);
        base.SafelyDestroy();
    }
}
